/*
 * Reports whether the process is elevated and attempts elevation with the given arguments.
 */
namespace ALNERIX.Interfaces
{
    public interface IPrivilegeService
    {
        bool IsElevated { get; }
        bool Elevate(string[] args);
    }
}
