using System.Runtime.InteropServices;

namespace Sollarex;

[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct point3d
{
    public float x;
    public float y;
    public float z;
    ///Human readable string of the data
    public override string ToString() => "(" + x + "," + y + "," + z + ")";
}
