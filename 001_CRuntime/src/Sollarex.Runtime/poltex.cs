/*
 * Five floats x, y, z, u, v followed by the int col, laid out in that order with no padding (24
 * bytes); ToString prints (x, y, z)-(u, v) : col.
 */
using System.Runtime.InteropServices;

namespace Sollarex;

[Serializable]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct poltex
{
    public float x, y, z, u, v;
    public int col;
    ///Human readable string of the data
    public override string ToString()
    {
        return "(" + x + ", " + y + ", " + z + ")-(" + u + ", " + v + ") : " + col;
    }
}
