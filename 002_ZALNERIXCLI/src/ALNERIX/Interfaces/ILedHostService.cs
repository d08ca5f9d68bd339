using Sollarex;

namespace ALNERIX.Interfaces
{
    public interface ILedHostService
    {
        string LedHostPath { get; }
        void   CreateInstance(vxl_state_t? s = null, string path = null);
        int    StatusReport();
        IntPtr GetHandle();
        string GetVersion();
    }
}
