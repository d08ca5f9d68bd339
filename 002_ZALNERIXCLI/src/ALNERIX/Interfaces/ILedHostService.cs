/*
 * The version command calls CreateInstance before reading LedHostPath, GetHandle, GetVersion and
 * StatusReport.
 */
using Sollarex;

namespace ALNERIX.Interfaces
{
    public interface ILedHostService
    {
        string LedHostPath { get; }
        void   CreateInstance(vxl_state_t? vs = null, string path = null);
        int    StatusReport();
        IntPtr GetHandle();
        string GetVersion();
    }
}
