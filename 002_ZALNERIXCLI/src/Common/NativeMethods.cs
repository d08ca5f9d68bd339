using System;
using System.Runtime.InteropServices;

namespace Sollarex
{
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", CharSet = CharSet.Ansi)]
        public static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);
    }

    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct cam_t
    {
        tiletype dd;
        point3d p, r, d, f, h;
    }
    
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct module_t
    {
        public int x0, y0;              //x0,y0,xs,ys,rot define the rectangle on the tiletype to copy to DDS surface
        public int xs, ys, rot, rbswap;
    }
    
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct point2d
    {
        public float x, y;
    }
    
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct tiletype
    {
        public IntPtr first_pixel; /*pointer to top-left pixel*/
        public IntPtr pitch; /*pitch*/
        public IntPtr width;
        public IntPtr height;
    }
    
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct vxl_anim_t
    {
        string filespec, snd, staticfile;
        private float dtim, frameper, rplayspeed, defcale, forcescale;
        int curframe, minframe, maxframe, mode, hsnd;
    }
    
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct vxl_joy_t
    {
        public short but, lt, rt;
        public short tx0, ty0, tx1, ty1, hat;
    }
    
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct vxl_mou_t
    {
        public int xPos;    //absolute x position
        public int yPos;    //absolute y position
        public int deltaX;  //x movement
        public int deltaY;  //y movement
        public int deltaZ;  //wheel movement
        public int butState;//button state
        public int prevButState; //we should look for state changes
        public int location; //location: 0=not inited, 1=client, 2=not client
    }
    
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct vxl_nav_t
    {
        public float dx;
        public float dy;
        public float dz; //-1:neg, (0,0,0)=none, 127:pos
        public float ax;
        public float ay;
        public float az; //-1:neg, (0,0,0)=none, 127:pos
        public int but;
    }
    
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct vxl_state_t
    {
        public int size;
        public short hub75per, hub75wid, hub75off, rpm3don;
        public int ft_presc, xsiz, ysiz, zsiz, rotoffs16;
        public float offaxdist;
        public int badslicemode, reserved0, reserved01, reserved02, reserved03, reserved04, reserved05, stprpm, flags, colchip, rowchip;
        public int xres, yres;
        public int xysiz, xsiz4, xysiz4, xsizm1, xsizo6, xysizo6, ysizm1, zsizm1;
        public float hxsizm1;
        public float boundr, boundr2; //boundr,boundr2:hole radius (XY-plane), boundz: height/2 (Z-plane)
        public float boundz;
        public int minrpm, maxrpm, rpm, dithmode, dithresh;
        public float gammapow;
        public int drawbord, bppmode, draw3d, drawbilin, wireframe;
        long rbsaplut; //do not move/modify this member... C code uses it!
        public int modulen;
        public module_t
            module0,  module1,  module2,  module3,  module4,
            module5,  module6,  module7,  module8,  module9,
            module10, module11, module12, module13, module14,
            module15;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct vxl_vpen_t
    {
        public int x, y, z, p, b, t;
    }
}
