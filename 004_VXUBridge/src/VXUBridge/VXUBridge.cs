using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;

using Microsoft.Win32;

namespace Sollarex
{
    // Sollarex helper class for user to pass a function address to the ZALNERIX runtime.
    public class SollarexFunctionMapping
    {
        public string FunctionName { get; set; }
        public Type DelegateType { get; set; }
        public Action<Delegate> AssignDelegate { get; set; }

        public SollarexFunctionMapping(string functionName, Type delegateType, Action<Delegate> assignDelegate)
        {
            // No argument is checked, and nulls are stored as given.
            FunctionName = functionName;
            DelegateType = delegateType;
            AssignDelegate = assignDelegate;
        }
    }

    /// <summary>
    /// Helper class to provide a utility for x-platform C# access to ZALNERIX SDK interface
    /// Look up paths for ZALNERIX install on a system
    /// Also provide some entities and enums not defined in the ZALNERIX SDK
    /// </summary>
    public class ZALNERIX_CS_Utils
    {
        /// <summary>
        /// Method to Get ZALNERIX file path from environment
        /// </summary>
        /// <param >String fileName</param>
        /// <returns>String of the path to the DLL</returns>
        public static string GetZALNERIXFilePath(string fileName)
        {
            // An empty string means not found yet. Each later stage acts only while it is still
            // empty.
            var fileFound = "";
            // check to see if this is a full path name
            if (File.Exists(fileName))
            {
                // A relative name is resolved against the current working directory. Any existing
                // file is returned exactly as given, before Path or the registry are consulted.
                return fileName;
            }
            // not a full path see if we can find voxiebox.dll in the user's environment
            // need to hunt in User scope
            if (fileFound == "")
            {
                // User Path is searched before machine Path, so a copy in a user entry wins. On
                // platforms without user or machine environment scopes the call returns null, and
                // the ?? turns that into an empty loop. Entries are not trimmed. An empty entry,
                // as from a trailing ';', yields "\" + fileName, a path from the root of the
                // current drive.
                foreach (var envPathUser in Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.User)?.Split(';') ?? new string[0])
                {
                    // File.Exists returns false instead of throwing for malformed paths, so a bad
                    // Path entry is just skipped.
                    if (File.Exists(envPathUser + @"\" + fileName))
                    {
                        fileFound = envPathUser + @"\" + fileName;
                        // The first matching entry wins, so Path order decides which copy is
                        // returned.
                        break;
                    }
                }

                // Returning here keeps the machine Path and the registry from overriding a
                // user-scope match.
                if (fileFound != "")
                {
                    return fileFound; // found it
                }

                // check the machine scope
                foreach (var envPathMachine in Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.Machine)?.Split(';') ?? new string[0])
                {
                    if (File.Exists(envPathMachine + @"\" + fileName))
                    {
                        fileFound = envPathMachine + @"\" + fileName;
                        break;
                    }
                }

                if (fileFound != "")
                {
                    return fileFound; // found it
                }

            }

            // either not in environment variables, or some other OS so fall back to platform specific options
            // Windows fallback
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && fileFound == "")
            { 
                // Sollarex ~ ZALNERIX ~ runttime path lookup
                // Check platform runtime requirements if not already defined
                using RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Sollarex\ZALNERIX");
                // A missing key leaves fileFound empty, so the method returns "" rather than null.
                if (key != null)
                {
                    // A value stored with a non-string type, such as a DWORD, fails the pattern
                    // and leaves fileFound empty.
                    if (key.GetValue("ZALNERIX_RUNTIME_PATH") is string fpath)
                    {
                        // Path.Combine returns fileName unchanged when it is already rooted,
                        // ignoring fpath. Unlike the Path scopes above, this path is returned
                        // whether or not the file is present there.
                        fileFound = Path.Combine(fpath, fileName);
                    }
                }
            }

            // The result is "" when nothing was found, so callers test for an empty string, not
            // null.
            return fileFound;
        }

        /// <summary>
        /// All members are static, so instances carry no state.
        /// </summary>
        public ZALNERIX_CS_Utils()
        {
        }
        
        // Some S3D API pallete values not in the S3D runtime 
        public static readonly int[] ZALNERIX_PALETTE_COLORS = new int[]
        {
            0xFF00EE, 0xFF00DD, 0xFF00CC, 0xFF00BB, 0xFF00AA, 0xFF0099, 0xFF0088, 0xFF0077, 0xFF0066, 0xFF0055, 0xFF0044,
            0xFF0033, 0xFF0022, 0xFF0011, 0xFF0000, 0xFF1100, 0xFF2200, 0xFF3300, 0xFF4400, 0xFF5500, 0xFF6600, 0xFF7700,
            0xFF8800, 0xFF9900, 0xFFAA00, 0xFFBB00, 0xFFCC00, 0xFFDD00, 0xFFEE00, 0xFFFF00, 0xEEFF00, 0xDDFF00, 0xCCFF00,
            0xBBFF00, 0xAAFF00, 0x99FF00, 0x88FF00, 0x77FF00, 0x66FF00, 0x55FF00, 0x44FF00, 0x33FF00, 0x22FF00, 0x11FF00,
            0x00FF00, 0x00FF11, 0x00FF22, 0x00FF33, 0x00FF44, 0x00FF55, 0x00FF66, 0x00FF77, 0x00FF88, 0x00FF99, 0x00FFAA,
            0x00FFBB, 0x00FFCC, 0x00FFDD, 0x00FFEE, 0x00FFFF, 0x00EEFF, 0x00DDFF, 0x00CCFF, 0x00BBFF, 0x00AAFF, 0x0099FF,
            0x0088FF, 0x0077FF, 0x0066FF, 0x0055FF, 0x0044FF, 0x0033FF, 0x0022FF, 0x0011FF, 0x0000FF, 0x1100FF, 0x2200FF,
            0x3300FF, 0x4400FF, 0x5500FF, 0x6600FF, 0x7700FF, 0x8800FF, 0x9900FF, 0xAA00FF, 0xBB00FF, 0xCC00FF, 0xDD00FF,
            0xEE00FF, 0xFF00FF
        };
    }

    public interface IRuntimePromiseExtended : IRuntimePromise
    {
        // Voxie utility handle used for X-Windows ~ not required for newer Windows and Linux platforms or Sollarex Internal builds
        nint GetVoxieHandle();

        // Voxie utility window handle used for X-Windows ~ not required for newer Windows and Linux platforms or Sollarex Internal builds
        voxie_wind_t GetVoxieWindow();
        
        // Voxie utility window handle used for X-Windows, with forced to windows dimensions 
        // ~ not required for newer Windows and Linux platforms or Sollarex Internal builds
        // Forces update to Runtime Voxie Window
        void UpdateVoxieWindow();
        
        // Voxie utility window handle used for X-Windows, with forced to user provided window
        // ~ not required for newer Windows and Linux platforms or Sollarex Internal builds
        // Forces update to Runtime Voxie Window
        void ReplaceVoxieWindow(ref voxie_wind_t voxieWind);
        
        // Infrastructure level wrapers
        // Shutdown the infrastructure.
        void ShutdownAdv(int uninitType = 0);
        
        // Set the rendering view to defined limits
        void SetView(float x0, float y0, float z0, float x1, float y1, float z1);
        
        // Set the zero boundary for opaque planes
        void SetMaskPlane(float x0, float y0, float z0, float nx, float ny, float nz);

        // Returns the running timer, or simulation time from when the runtime is active
        double GetTime();
        
        // Mount and add the zip file to the asset manager
        void MountZip(string fileName);
        
        // Free the file from the asset cache.
        void FreeFromCache(string fileName);

        // Play a sound underneath the rendering
        /*
         *  Change	 	Effect
         * 0x00000001	set file name
         * 0x00000002	free filename buffer.
         * 0x00000004	set source channel ( not supported )
         * 0x00000008	set volume and pan values
         * 0x00000010	set playback rate
         */
        int PlaySound(string fileName, int sourceChannel, int volumeLeft, int volumeRight, float playBackRate);
        
        // Update any active sound wav, update volume and playback rate
        void PlaySoundUpdate(int handle, int sourceChannel, int volumeLeft, int volumeRight, float playBackRate);

        // Draw a baked sprite.
        int DrawSprite(string fileName, ref point3d pos, ref point3d rVec, ref point3d dVec, ref point3d fVec,
            int colour);
        
        // Extended version of DrawSprite provides the original sprite scale and mask block skip flaqs
        /*
         * Flags	Effect
         * 0x00000001	do not draw blocks
         * 0x00000002	draw using lines
         * 0x00000004	points at 0,0,0 rather than rvec,dvec
         */
        int DrawSpriteExtended(string fileName, ref point3d pos, ref point3d rVec, ref point3d dVec, ref point3d fVec,
            int colour, float forcescale, float fdrawratio = 1f, int flags = 0);

        // Draw a cone. Radius r0 and position 0 to radius r1 and position 1
        /* Change | mode	Effect
         * 0x1  | 0	single solid
         * 0x1  | 1	single outline
         * 0x2  | 0	elliptic cone
         * 0x2  | 1	cylindrical cone
         */
        void DrawCone(float x0, float y0, float z0, float r0, float x1, float y1, float z1, float r1, int fillmode,
            int col);

        // Not sure on value. Possibly returns last key pressed.
        int KeyRead();

        // Gets the clipping shape for the disc renderer.
        int GetClipShape();

        // Sets the clipping shape for the disc renderer.
        /*. 0	circle
         * 0x20	sqr90
         * 0x21	sqr180
         * 0x22	sqr270
         * 0x23	sqr360
         */
        
        void SetClipShape(int newvalue);
        
        // Extended infrastructure methods
        void SetExternalRadius(float radius);

        float GetExternalRadius();

        void SetInternalRadius(float radius);

        float GetInternalRadius();

        // Primitives for use in the tiled rendering environment.
        void ScreenDrawPix(int x, int y, int col);
        
        void ScreenDrawHLine(int x0, int x1, int y, int col);
        
        void ScreenDrawLine(int x0, int y0, int x1, int y1, int col);
        
        void ScreenDrawCircle(int xc, int yc, int r, int col);
        
        void ScreenDrawRectangleFill(int x0, int y0, int x1, int y1, int col);
        
        void ScreenDrawCircleFill(int x, int y, int r, int col);
        
        // Draw a 2D tile in the tiled rendering.
        void ScreenDrawTile(ref tiletype source, int xpos, int ypos);
    }

    // Declares which interface version to use. VXUBridge will switch between a Direct Call interface or a Function Pointer interface
    public enum SOLLAREX_RUNTIME_INTERFACE
    {
        /// <summary>
        /// Explicit values keep each member's number fixed if members are reordered or added.
        /// </summary>
        LEGACY = 0,
        EXTENDED = 1,
        VXLED = 2,
    }
    
    // Should match up with current runtime state
    public static class VXUB_Interface_Version
    {
        
          /// <summary>
          /// These are const, so their values are copied into callers at compile time. Code built
          /// against other values keeps those until it is rebuilt.
          /// </summary>
          public const int VXU_BRIDGE_MAJOR = 0;
          public const int VXU_BRIDGE_MINOR = 6;
          public const int VXU_BRIDGE_BUILD = 0;
    }
    
    // Sollarex Utility interface bridge flags
    public enum VXU_FLAG_IDS
    {
        // Disable TRACE / Logging to file           
        VXU_FLAG_DoNotLogToFile = 0,                      
        // If enabled, do not let the bridge free the DLL handle on Runtime Uninitialisation. 
        VXU_FLAG_dontfreeonexit = 1,               
        // Bypass registry check if the ZALNERIX Runtime is in the executable path used
        VXU_FLAG_DoNotSearchPaths = 2,       
        // Bypass registry check if the ZALNERIX Runtime is a specific DLL                
        VXU_FLAG_DoNotSearchZALNERIXReg = 3                  
    }
    
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct cam_t {
        tiletype dd;
        point3d p;
        point3d r;
        point3d d;
        point3d f;
        point3d h;
    };

    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct extents_t {
        /// <summary>
        /// Eight floats with Pack=1 make 32 bytes.
        /// </summary>
        public float x0,y0,z0,sc,x1,y1,z1,dum; //You MUST set x0,y0,z0,x1,y1,z1  FALSE(0 on return on failure)
    };

    /// <summary>
    /// Holds managed references and has no StructLayout, so it is not blittable and cannot be
    /// passed as is to native code. A default instance has both fields null.
    /// </summary>
    public struct input_ext {
        public int[] nav_obut;
        public Dictionary<int, double> oKeys;
    }

    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct point2d {
        public float x;
        public float y;
    };
    
    // Tiletype matches source VCOL texture buffer configuration
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct tiletype {
        /// <summary>
        /// Every field is nint, so this struct is 32 bytes in a 64-bit process and 16 in a 32-bit
        /// one. Structs embedding it, such as cam_t and voxie_frame_t, change size with it.
        /// </summary>
        public nint first_pixel;
        public nint pitch;
        public nint width;
        public nint height;
    };

    // Matches triangle draw structure in form vox_triv
    public struct tri_t {
        /// <summary>
        /// No StructLayout is given, but C# structs default to sequential layout. With all 4-byte
        /// fields there is no padding: three vertices of three floats and one int make 48 bytes.
        /// </summary>
        public float x0, y0, z0;
        public int   n0;
        public float x1, y1, z1;
        public int   n1;
        public float x2, y2, z2;
        public int   n2;
    };

    // keepsake from source c code. Unused for high level drawing commands.
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct voxie_disp_t{
        /// <summary>
        /// Eight point2d of 8 bytes plus eight ints give 96 bytes.
        /// </summary>
        public point2d keyst0, keyst1, keyst2, keyst3, keyst4, keyst5, keyst6, keyst7;
        public int colo_r, colo_g, colo_b;	//Only used in force color (for effects)
        public int mono_r, mono_g, mono_b;	//Only used in force PSF
        public int mirrorx, mirrory;
    };

    /*
        This structure has three different sections of data.
        SECTION 1 -- FRAME BUFFERS
        SECTION 2 -- INPUTS
        SECTION 3 -- CAMERA AND SURFACE PROPERTIES
    */
    /*--- SECTION 1 -- FRAME BUFFERS (used internally) ---*/
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct voxie_frame_t{
        /// <summary>
        /// Size depends on process bitness. The three pointers here and the four in f2d are nint,
        /// so the struct is 112 bytes in a 64-bit process and 84 in a 32-bit one. The native side
        /// must use the same width.
        /// </summary>
        public nint f;			//Pointer to 3D frame buffer - int32_t *frambuf;
        public nint p;			//Pointer to particle data
        public nint fp; 		//Pointer to fine particle data
        public int x, y;		//Set and returned by voxie_frame_start
        public int flags;		//VX_BDF_APPENDALPHA, VX_BDF_DRAWCONE...
        public int drawplanes;	//Bit mask for which player planes to draw?
        public int x0,y0,x1,y1; //(0L,0L,xdim,ydim) - Clip limits
        public float xmul, ymul, zmul, xadd, yadd, zadd; //Used internally to convert input 3D space -> fp pixel space
        public tiletype f2d;	//Pointer to 2D buffer
        /*
            x, y, and flags are used by voxie_frame_start. It's possible f2d and drawplanes are also used/set inside voxie_frame_end.
        */
    };

    /*--- SECTION 2 -- INPUTS (can be accessed externally) ---*/
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct voxie_inputs_t{
        /// <summary>
        /// Bit n matches VX_MOUSE_BUTTON_CODES value n, so a bstat of 5 means left and middle are
        /// held. The five ints make 20 bytes.
        /// </summary>
        public int bstat;				//Buttons that are being held down (bit0=left,bit1=right,bit2=middle)
        public int obstat, dmousx, dmousy, dmousz;	//Use like voxie_mousx,voxie_mousy,voxie_mousz, but ...
        //obstat: previous button state, dmousx: difference from last time, dmousz: mouse wheel
    };

    // UNUSED
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct voxie_nav_t
    {
        /// <summary>
        /// Same 28-byte layout as vxl_nav_t: six floats, then one int.
        /// </summary>
        public float dx;	//Delta x (cumulative, interpret as value/p->uavailable (*q->hz/100) if you want seconds)
        public float dy;	//Delta y (cumulative)
        public float dz;	//Delta z (cumulative)
        public float ax;	//Pitch delta angle (cumulative)
        public float ay;	//Yaw delta angle (cumulative)
        public float az;	//Roll delta angle (cumulative)
        public int but;	//Buttons that are being held down. Follows order of nav buttons between gui & keyboard.
    };

    // UNUSED
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct voxie_xbox_t
    {
        /// <summary>
        /// Eight shorts make 16 bytes, the same layout as vxl_joy_t, so the same native bytes read
        /// alike into either.
        /// </summary>
        public short but, lt, rt;	//Buttons, LeftTrigger, and RightTrigger
        public short tx0, ty0;		//Thumb joystick 0
        public short tx1, ty1;		//Thumb joystick 1
        public short hat;		//Never seen, don't know range, but it is here ;)
    };

    // C Method for ZALNERIX file animations
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct vxl_anim_t
    {
        // Animation filename specification.
        private string filespec;
        // WAV to play in continuation of the animation.
        private string snd;
        // Static file
        private string staticfile;
        /// <summary>
        /// The three string fields above marshal as pointers to native strings under the default
        /// Ansi character set, so this struct is not blittable and its size follows pointer width.
        /// </summary>
        private float dtim;
        private float frameper;
        // Playback speed
        private float rplayspeed;
        // Default scale for animation in model space. Not all PLYs and VXLs have exported with this value.
        private float defcale;
        // Default scale for animation in model space. Not all PLYs and VXLs have exported with this value. Actual scaling
        //that is independent of graphics function usage of the scale argument
        private float forcescale;
        private int curframe;
        private int minframe;
        private int maxframe;
        // Render mode of the current animation.
        private int mode;
        // WAV handle in use.
        private int hsnd;
    };

    /// <summary>
    /// Same 16-byte layout as voxie_xbox_t.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct vxl_joy_t
    {
        // Buttons, LeftTrigger, and RightTrigger
        public short but, lt, rt;
        // Thumb joystick 0
        public short tx0, ty0;
        // Thumb joystick 1
        public short tx1, ty1;
        // Unused
        public short hat;
    };

    /// <summary>
    /// Eight ints make 32 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct vxl_mou_t
    {
        public int xPos;			// mouse X position
        public int yPos;			// mouse Y position

        public int deltaX;		// mouse delta from previous X poizion
        public int deltaY;		// mouse delta from previous Y poizion
        public int deltaZ;		// mouse delta from previous Z (wheel) poizion

        public int butState;		// what buttons are held down
        public int prevButState;	// last frame's held down buttons
        public int location;		// location of the cursor in the OS
    };

    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct vxl_nav_t
    {
        public float dx;	// Delta x
        public float dy;	// Delta y
        public float dz;	// Delta z
        public float ax;	// Pitch delta angle (cumulative)
        public float ay;	// Yaw delta angle (cumulative)
        public float az;	// Roll delta angle (cumulative)
        public int but;		// Buttons that are being held down.
    };

    /// <summary>
    /// C Struct for ZALNERIX device configuration emulation
    /// Struct use discouraged C# execution other than emulation
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct vxl_state_t
    {
        // required
        public int size;
        // required
        public short hub75per;
        // required
        public short hub75wid;
        // required
        public short hub75off;
        // required
        public short rpm3don;
        // required - probably don't want to change
        public int ft_presc;
        // required
        public int xsiz;
        // required
        public int ysiz;
        // required
        public int zsiz;
        // required
        public int rotoffs16;
        // required
        public float offaxdist;
        // required
        public int badslicemode;
        //////// 16 byte boundary
        // required
        public int reserved0;
        /// <summary>
        /// With Pack=1, badslicemode ends at byte 40. The six reserved ints fill bytes 40 to 63, so
        /// stprpm starts at offset 64. Removing any of them shifts every later field by 4 bytes.
        /// </summary>
        public int reserved01;
        public int reserved02;
        public int reserved03;
        public int reserved04;
        public int reserved05;
        //////// 16 byte boundary
        // read-only
        public int stprpm;
        // read-only
        public int flags;               	//Bit0:got vx6xib.ft; Bit1:got VXSPINd.sys
        public int colchip;
        public int rowchip;
        public int xres;
        public int yres;
        public int xysiz;
        public int xsiz4;
        public int xysiz4;
        public int xsizm1;
        public int xsizo6;
        public int xysizo6;
        public int ysizm1;
        public int zsizm1;
        /// <summary>
        /// Worked example with xsiz 128 and zsiz 64: hxsizm1 = -0.5 + 64 = 63.5, boundr = sqrt(0.25
        /// + 4096) ≈ 64.002, boundr2 ≈ 65.002, and boundz = 64 / 64.002 ≈ 0.99997.
        /// </summary>
        public float hxsizm1;         // -.5 + (float)xsiz*.5
        public float boundr;          // sqrt(.25 + xsiz*xsiz*.25)
        public float boundr2;         // boundr + 1
        public float boundz;          // (float)zsiz/boundr
        // required
        public int minrpm;
        // required
        public int maxrpm;
        // required
        public int rpm;
        // required
        public int dithmode;          //8/2 bit gamma dither bits
        // required
        public int dithresh;
        // required
        public float gammapow;
        // required
        public int drawbord;
        // required
        public int bppmode;
        // required
        public int draw3d;
        // required
        public int drawbilin;
        // required
        public int wireframe;
        /// <summary>
        /// Declared as long, this field takes 8 bytes in both 32- and 64-bit processes, so the
        /// offsets of modulen and the module fields after it do not move with bitness. Being
        /// private, it cannot be set from C# and stays 0 in a default-constructed struct.
        /// </summary>
        private long rbsaplut;  // if non-NULL, replace gamma & magic stuff
        // required
        public int modulen;	//up to 16 XSIZ8 modules
        // required
        public module_t module0;
        // required
        public module_t module1;
        // required
        public module_t module2;
        // required
        public module_t module3;
        // required
        public module_t module4;
        // required
        public module_t module5;
        // required
        public module_t module6;
        // required
        public module_t module7;
        // required
        public module_t module8;
        // required
        public module_t module9;
        // required
        public module_t module10;
        // required
        public module_t module11;
        // required
        public module_t module12;
        // required
        public module_t module13;
        // required
        public module_t module14;
        // required
        public module_t module15;
    };

    // C Method Structure for ZALNERIX file
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct vxl_vpen_t
    {
        /// <summary>
        /// Six ints make 24 bytes.
        /// </summary>
        public int x;
        public int y;
        public int z;
        public int p;
        public int b;
        public int t;
    };
    
    // temporary version of joystick maps
    public struct xbox_input
    {
        public voxie_xbox_t input;
        public voxie_xbox_t offset;
        public voxie_xbox_t last_frame;
    }
    
    
    ///  MENU INFRASTRUCTURE
    /// Not yet called or used in the the runtime.

    public enum MENU_TYPE
    {
        MENU_TEXT = 0, //  text label
        MENU_LINE = 1, //  a line is inserted
        MENU_BUTTON_MIDDLE = 2, // middle section
        MENU_BUTTON_FIRST = 3,
        MENU_BUTTON_LAST = 4,
        MENU_BUTTON_SINGLE = 5,
        MENU_HSLIDER = 6,
        MENU_VSLIDER = 7,
        MENU_EDIT = 8,
        MENU_EDIT_DO = 9,
        MENU_TOGGLE = 10,
        MENU_PICKFILE = 11
    };

    public enum MENU_BUTTON_TYPE
    {
        /// <summary>
        /// Numbers here differ from the MENU_BUTTON_* members of MENU_TYPE. FIRST is 1 here but 3
        /// there, and SINGLE's 3 equals MENU_BUTTON_FIRST there. TOGGLE and FILE_PICKER share 8 and
        /// 9 with MENU_EDIT and MENU_EDIT_DO, so casting between the two enums does not keep the
        /// meaning.
        /// </summary>
        SINGLE = 3,
        FIRST = 1,
        MIDDLE = 0,
        END = 2,
        TOGGLE = 8,
        FILE_PICKER = 9
    };

    // menu drawing and user interfaces items
    // Render menu item callback handler
    public delegate int MenuUpdateHandler(int id, string st, double v, int how, IntPtr userdata);

    public enum VXL_FLAGS : int
    {
        /// <summary>
        /// Unlike LW_FLAGS these are single bits and can be combined. A value of 3 means both are
        /// set, and each is tested with a bitwise AND.
        /// </summary>
        VSFLAGS_GOTFT60X = 1<<0,
        VSFLAGS_GOTVSPIN = 1<<1,
    };

    public enum LW_FLAGS : int
    {
        /// <summary>
        /// These are consecutive numbers, not bit masks. OR-ing LW_FLAG_DEBUG (1) with
        /// LW_FLAG_USE_DD_BUFFER (2) gives 3, which is LW_FLAG_EXCLUSIVE_LED. LW_FLAG_DRAWBORDER is
        /// 0, so OR-ing it in changes nothing.
        /// </summary>
        LW_FLAG_DRAWBORDER = 0,
        LW_FLAG_DEBUG = 1,
        LW_FLAG_USE_DD_BUFFER = 2,
        LW_FLAG_EXCLUSIVE_LED = 3,
        LW_FLAG_VX_SDK_ESCQUIT = 4,
    };



    /// <summary>
    /// SOLLAREX INPUTS ~ ENCODING USED BY ZALNERIX SDK for C#
    /// GetKeyboard array GetKeyValue() call is as a function
    /// where the key ID is passed and a returned double.
    /// 
    /// One way of wrapping this with Directx code is to do the following:
    /// 
    /// // Mapping Of Keys
    /// Key obj = new Key(0, VX_KEYS.KB_A, false);
    ///  keys.add(obj);
    ///  
    /// Then in the draw loop update the keys with the device state
    /// </summary>
    public enum VX_KEYS : int
    {
        /// <summary>
        /// KB_ is 0, the default value of the enum, so an unset VX_KEYS reads as KB_.
        /// </summary>
        KB_ = 0,

        KB_Escape = 0x01,
        /// <summary>
        /// Members without values count up from 0x02, so KB_9 is 0x0A and KB_0 is 0x0B.
        /// </summary>
        KB_1 = 0x02,
        KB_2,
        KB_3,
        KB_4,
        KB_5,
        KB_6,
        KB_7,
        KB_8,
        KB_9,
        KB_0,

        /// <summary>
        /// Letter codes are not in alphabetical order, so no letter can be derived from KB_A by
        /// offset. KB_A + 1 is 0x1F, which is KB_S.
        /// </summary>
        KB_A = 0x1E,
        KB_B = 0x30,
        KB_C = 0x2E,
        KB_D = 0x20,
        KB_E = 0x12,
        KB_F = 0x21,
        KB_G = 0x22,
        KB_H = 0x23,
        KB_I = 0x17,
        KB_J = 0x24,
        KB_K = 0x25,
        KB_L = 0x26,
        KB_M = 0x32,
        KB_N = 0x31,
        KB_O = 0x18,
        KB_P = 0x19,
        KB_Q = 0x10,
        KB_R = 0x13,
        KB_S = 0x1F,
        KB_T = 0x14,
        KB_U = 0x16,
        KB_V = 0x2F,
        KB_W = 0x11,
        KB_X = 0x2D,
        KB_Y = 0x15,
        KB_Z = 0x2C,

        KB_Alt_Left = 0x38,
        /// <summary>
        /// Several right-hand or keypad keys equal another key plus 0x80. Alt is 0x38 and 0xB8,
        /// Control 0x1D and 0x9D, Enter 0x1C and KB_NUMPAD_Enter 0x9C, Forward_Slash 0x35 and
        /// KB_NUMPAD_Divide 0xB5.
        /// </summary>
        KB_Alt_Right = 0xB8,
        KB_Backspace = 0x0E,
        KB_CapsLock = 0x3A,
        KB_Comma = 0x33,
        KB_Control_Left = 0x1D,
        KB_Control_Right = 0x9D,
        KB_Delete = 0xD3,
        KB_Forward_Slash = 0x35,
        KB_Full_Stop = 0x34,

        KB_End = 0xCF,
        KB_Enter = 0x1C,
        KB_Equals = 0x0D,
        KB_Home = 0xC7,
        KB_Insert = 0xd2,
        KB_Minus = 0x0C,
        KB_Numlock = 0xC5,
        KB_Page_Down = 0xD1,
        KB_Page_Up = 0xC9,
        KB_Pause = 0x45,
        KB_Print_Screen = 0xB7,
        KB_Secondary_Action = 0xDD,
        KB_Semicolon = 0x27,
        KB_ScrollLock = 0x46,
        KB_Shift_Left = 0x2A,
        KB_Shift_Right = 0x36,
        KB_Single_Quote = 0x28,
        KB_Space_Bar = 0x39,
        KB_Square_Bracket_Open = 0x1A,
        KB_Square_Bracket_Close = 0x1B,
        KB_Tab = 0x0F,
        KB_Tilde = 0x29,
        KB_Back_Slash = 0x2B,

        KB_F1 = 0x3B,
        KB_F2 = 0x3C,
        KB_F3 = 0x3D,
        KB_F4 = 0x3E,
        KB_F5 = 0x3F,
        KB_F6 = 0x40,
        KB_F7 = 0x41,
        KB_F8 = 0x42,
        KB_F9 = 0x43,
        KB_F10 = 0x44,
        /// <summary>
        /// F11 and F12 do not follow F10 (0x44), so F-keys past F10 cannot be computed from KB_F1
        /// plus an offset.
        /// </summary>
        KB_F11 = 0x57,
        KB_F12 = 0x58,

        /// <summary>
        /// Keypad digits are not in numeric order: 7 to 9 are 0x47 to 0x49, 4 to 6 are 0x4B to
        /// 0x4D, 1 to 3 are 0x4F to 0x51, and 0 is 0x52.
        /// </summary>
        KB_NUMPAD_0 = 0x52,
        KB_NUMPAD_1 = 0x4F,
        KB_NUMPAD_2 = 0x50,
        KB_NUMPAD_3 = 0x51,
        KB_NUMPAD_4 = 0x4B,
        KB_NUMPAD_5 = 0x4C,
        KB_NUMPAD_6 = 0x4D,
        KB_NUMPAD_7 = 0x47,
        KB_NUMPAD_8 = 0x48,
        KB_NUMPAD_9 = 0x49,
        KB_NUMPAD_Decimal = 0x53,
        KB_NUMPAD_Divide = 0xB5,
        KB_NUMPAD_Multiply = 0x37,
        KB_NUMPAD_Minus = 0x4A,
        KB_NUMPAD_Plus = 0x4E,
        KB_NUMPAD_Enter = 0x9C,


        KB_Arrow_Right = 0xCD,
        KB_Arrow_Left = 0xCB,
        KB_Arrow_Up = 0xC8,
        KB_Arrow_Down = 0xD0,
    }

    /// <summary>
    /// The Sollarex API looks for mouse buttons from 0-2
    /// Mapping is discussed in the header file as Button 0 left, Button 1 right, Button 2 middle
    /// </summary>
    public enum VX_MOUSE_BUTTON_CODES : int
    {
        MOUSE_LEFT_BUTTON=0,
        MOUSE_RIGHT_BUTTON=1,
        MOUSE_MIDDLE_BUTTON=2,
        
        /// <summary>
        /// These names repeat the values above. With duplicate values Enum.ToString may return
        /// either name, and Enum.GetValues yields each value more than once.
        /// </summary>
        MOUSE_BUTTON_LEFT=0,
        MOUSE_BUTTON_RIGHT=1,
        MOUSE_BUTTON_MIDDLE=2,
        MOUSE_BUTTON_EXTRA = 3
    }

    /// <summary>
    /// Mouse location codes
    /// </summary>
    public enum VX_MOUSE_LOCATION_CODES : int
    {
        MOUSE_OUTSIDE_WINDOW=0,
        MOUSE_INSIDE_WINDOW=1,
        MOUSE_ONTITLEBAR_WINDOW=2
    }
    
    public enum VX_NAV_BUTTON_CODES : int
    {
        NAV_LEFT_BUTTON = 0,       // navbut[0]=left button pressed
        NAV_RIGHT_BUTTON = 1       // navbut[1]=right button pressed
    }

    // UNUSED - for 2020 runtime emulation
    public enum VX_JOY_API_TYPE : int
    {
        // Using DirectInput - must use Force C Runtime 32bit VC
        VX_JOY_API_DIRECT_INPUT = 0,
        // Using XInput - must use Force C Runtime 64bit UCRT or just go VC32
        VX_JOY_API_X_INPUT = 1
    };

    public enum VX_JOY_AXIS_CODES : int
    {
        JOY_AXIS_LEFT_STICK_X=0,
        JOY_AXIS_LEFT_STICK_Y=1,
        JOY_AXIS_RIGHT_STICK_X=2,
        JOY_AXIS_RIGHT_STICK_Y=3,
        JOY_AXIS_LEFT_TRIGGER=4,
        JOY_AXIS_RIGHT_TRIGGER=5
        
    }

    public enum VX_JOY_TRIGGER_CODES : int
    {
        /// <summary>
        /// Same numbers as JOY_AXIS_LEFT_TRIGGER and JOY_AXIS_RIGHT_TRIGGER, so a cast between the
        /// two enums keeps the trigger meaning.
        /// </summary>
        JOY_LEFT_TRIGGER = 4,
        JOY_RIGHT_TRIGGER = 5
    }


    /// <summary>
    /// Navigation device axis codes
    /// </summary>
    public enum VX_NAV_AXIS_CODES : int
    {
        NAV_X_AXIS_SUMMED = 0,          // Summed X axis translation
        NAV_Y_AXIS_SUMMED = 1,          // Summed Y axis translation
        NAV_Z_AXIS_SUMMED = 2,          // Summed Z axis translation

        NAV_X_AXIS_DIRECTION = 3,       // X axis instantaneous direction
        NAV_Y_AXIS_DIRECTION = 4,       // Y axis instantaneous direction
        NAV_Z_AXIS_DIRECTION = 5,       // Z axis instantaneous direction

        NAV_X_AXIS_ANGLE=6,             // X axis rotational sum (or pitch)
        NAV_Y_AXIS_ANGLE=7,             // Y axis rotational sum (or yaw)
        NAV_Z_AXIS_ANGLE=8,             // Z axis rotational sum (or roll)

        /// <summary>
        /// These alias 6 to 8 above, as the VXU_ names below alias 0 to 2 and 6 to 8. ToString on
        /// such a value may give any of the matching names.
        /// </summary>
        NAV_PITCH_AXIS_ANGLE = 6,       // X axis rotational sum (or pitch)
        NAV_YAW_AXIS_ANGLE = 7,             // Y axis rotational sum (or yaw)
        NAV_ROLL_AXIS_ANGLE = 8,            // Z axis rotational sum (or roll)

        VXU_NAV_AXIS_CODE_POSITION_X = 0,
        VXU_NAV_AXIS_CODE_POSITION_Y = 1,
        VXU_NAV_AXIS_CODE_POSITION_Z = 2,
        VXU_NAV_AXIS_CODE_ROTATION_X = 6,
        VXU_NAV_AXIS_CODE_ROTATION_Y = 7,
        VXU_NAV_AXIS_CODE_ROTATION_Z = 8
    }

    /// <summary>
    /// Nav axis mappings
    /// </summary>
    public enum NavAxis
    {
        /// <summary>
        /// Values match the X, Y and Z summed codes in VX_NAV_AXIS_CODES.
        /// </summary>
        NAV_X_AXIS = 0,             // navaxis[0] x-axis translation
        NAV_Y_AXIS = 1,             // navaxis[1] Y-axis translation
        NAV_Z_AXIS = 2              // navaxis[2] Z-axis translation 
    }

    /// <summary>
    /// Navigation buttons mapping
    /// </summary>
    public enum NavButton
    {
        /// <summary>
        /// Same values as VX_NAV_BUTTON_CODES.
        /// </summary>
        NAV_LEFT_BUTTON = 0,       // navbut[0]=left button pressed
        NAV_RIGHT_BUTTON = 1       // navbut[1]=right button pressed
    }

}
