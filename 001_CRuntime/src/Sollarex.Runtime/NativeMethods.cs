/*
 * Declares kernel32 imports to load a native library, look up an export in it and free it, plus a
 * packed struct of six ints.
 */
using System;
using System.Runtime.InteropServices;

namespace Sollarex
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Of the three imports, only this one sets SetLastError, so Marshal.GetLastWin32Error is
        /// meaningful after a zero handle comes back.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", CharSet = CharSet.Ansi)]
        public static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);
    }

    /// <summary>
    /// Sequential with Pack=1 gives exactly 24 bytes, with the fields in declared order and no
    /// padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct module_t
    {
        public int x0, y0;              //x0,y0,xs,ys,rot define the rectangle on the tiletype to copy to DDS surface
        public int xs, ys, rot, rbswap;
    }
}
