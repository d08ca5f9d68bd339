using System.Runtime.InteropServices;

namespace Sollarex;

[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct pol_t
{
    /// <summary>
    /// Same 12-byte x, y, z layout as point3d. Field order must stay fixed.
    /// </summary>
    public float x, y, z;
    ///Human readable string of the data
    public override string ToString() => "(" + x + "," + y + "," + z + ")";
}
