/*
 * Three floats x, y, z in a sequential layout with Pack = 1, so the struct takes exactly 12 bytes
 * with no padding; ToString prints them as (x,y,z).
 */
using System.Runtime.InteropServices;

namespace Sollarex;

[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct point3d
{
    public float x;
    public float y;
    public float z;
    public point3d(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
    ///Human readable string of the data
    public override string ToString() => "(" + x + "," + y + "," + z + ")";
}
