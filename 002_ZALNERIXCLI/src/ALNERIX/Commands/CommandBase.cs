using ALNERIX.Constants;
using ALNERIX.Interfaces;

namespace ALNERIX.Commands
{
    /// <summary>
    /// A top level command that hands its arguments on to its subcommands.
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        public abstract string Description { get; }
        public abstract string Name { get; }
        public abstract Dictionary<string, ICommand> Subcommands { get; }
        public Dictionary<string, CommandOption> Options { get; protected set; } = new();

        // the first argument names the subcommand, the rest are its arguments
        public virtual void Execute(string[] args)
        {
            if (args.Length > 0 && Subcommands.TryGetValue(args[0], out ICommand? command))
            {
                command.Execute(args.Skip(1).ToArray());
                return;
            }
            ExecuteCommand(args);
        }

        protected virtual void ExecuteCommand(string[] args)
        {
            Messages.InvalidSubcommand(this);
        }
    }
}
