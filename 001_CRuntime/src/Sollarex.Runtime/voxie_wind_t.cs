using System.Runtime.InteropServices;

namespace Sollarex;

///Voxie window (X-Windows utility) of IRuntimePromiseExtended; no runtime in this product fills it
[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct voxie_wind_t
{
}
