/*
 * Registers named commands, shows help and executes from an argument array.
 */
namespace ALNERIX.Interfaces
{
    public interface ICommandRegistry
    {
        void RegisterCommand(string name, ICommand command);
        void ShowHelp(string[] args = null);
        void Execute(string[] args);
    }
}
