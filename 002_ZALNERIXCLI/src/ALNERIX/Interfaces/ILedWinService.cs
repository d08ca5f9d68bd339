/*
 * Callers invoke CreateInstance before reading the path, handle, version or report.
 */
namespace ALNERIX.Interfaces
{
    public interface ILedWinService
    {
        string LedWinPath { get; }
        void   CreateInstance(string path = null);
        int    StatusReport();
        IntPtr GetHandle();
        string GetVersion();
    }
}
