/*
 * Bridges a managed caller to two native libraries: ledHost holds the volumetric state vs and
 * turns draw calls into voxels, and ledWin owns the emulator window, 2D drawing, timing and
 * keyboard, mouse, joystick and space-nav input. Load finds LedHost.dll, LedHost.ini and
 * LedWin.dll by searching the working directory, the PATH variables and then a registry value, and
 * maps both libraries. Initialise fills vs from ledHost, opens the window and sets b_initialised,
 * and Unload shuts down and frees the libraries. Between FrameStart and FrameEnd, callers issue
 * draw calls that each pass vs by reference, and FrameEnd renders vs into the window's tile and
 * flips the page. Most public members first check isActive or isLoaded and return a neutral value
 * (0, -1, false, null or nothing) without touching the libraries when that check fails. Bridge
 * options live in currentFlags, a bit set indexed by VXU_FLAG_IDS that steers the file search,
 * logging and library freeing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32;
using System.Threading;

using VX_SDK;

namespace Sollarex
{
    /// <summary>
    /// Call order is Load, then Initialise, then FrameStart, draw calls and FrameEnd for each
    /// frame, and finally Shutdown or Unload. Initialise uses ledHost and ledWin without null
    /// checks, so a Load that reports success must come first.
    /// </summary>
    public class RuntimeVXL : IRuntimePromise
    {
        #region SETUP

        /// <summary>
        /// The name is relative, so the log lands in the process's current working directory.
        /// LogToFile uses logFileInitialized to decide between overwriting the file and appending
        /// to it.
        /// </summary>
        internal string logFileName = "VXU_CS_BRIDGE.log";
        internal bool logFileInitialized = false;

        /// <summary>
        /// Initialise replaces this with the bridge and LedWin build versions, and GetSDKVersion
        /// returns whichever value is current.
        /// </summary>
        internal string sdk_version = "not detected";

        //Set up LedWin and LedHost classes
        private LedWinCS ledWin;
        /// <summary>
        /// Both wrappers are created in Load. Unload sets ledWin back to null unless
        /// VXU_FLAG_dontfreeonexit is set, which is why GetDLLPathInfo and the raw-mouse calls test
        /// ledWin for null.
        /// </summary>
        private LedHostCS ledHost;

        //error vars
        internal string DLLsFoundString = "";
        /// <summary>
        /// An empty string means not found yet. Load searches only for paths that are still empty,
        /// so paths found by an earlier failed Load are reused and only the missing files are
        /// searched for again.
        /// </summary>
        internal string ledHostDllPath = "";
        internal string ledWinDllPath = "";
        internal string ledHostIni = "";
        /// <summary>
        /// Placeholder tile handed to ledHost when a draw is untextured, or when the caller's tile
        /// fails the four-equal-fields test used by DrawPText and DrawQuad. No code in this class
        /// assigns it again.
        /// </summary>
        private tiletype nullTT = new tiletype();

        /// <summary>
        /// isLoaded needs both handles to be non-zero, and Unload zeroes them after freeing.
        /// LedWinHandle keeps its value when VXU_FLAG_dontfreeonexit is set.
        /// </summary>
        public IntPtr LedHostHandle = IntPtr.Zero;       //DLL Handle
        public IntPtr LedWinHandle = IntPtr.Zero;        //DLL Handle
        /// <summary>
        /// Holds the result of ledHost.InitaliseLedHostCS from the most recent Initialise.
        /// </summary>
        public bool LedHostIniInitialised = false;

        internal bool b_initialised = false; //is initialised - Initialise sets this to true, we will only allow to use it if it's true

        /// <summary>
        /// Per-axis scale returned by GetAspectRatio. Initialise derives it from the vs sizes
        /// divided by 64, and SetAspectRatio overrides it until the next Initialise.
        /// </summary>
        internal point3d aspectRatio = new point3d(1f, 1f, 1f);
        /// <summary>
        /// One slot per space nav. update_spacenavs refills the slots during each FrameStart and
        /// hands them on to ledWin.
        /// </summary>
        internal vxl_nav_t[] spacenavs = new vxl_nav_t[MAXSPACENAVS];
        /// <summary>
        /// Running sum of the NavRead results for the current frame, also passed to
        /// ledWin.SetNavCount.
        /// </summary>
        internal int navCount = 0;
        /// <summary>
        /// Nav index used by every GetSpaceNav call and by SetSpaceNavOrientation.
        /// SetSpaceNavInternalID accepts only 0 to 3.
        /// </summary>
        private int currentNavIndex = 0;
        private const int MAXCONTROLLERS = 4;
        private const int MAXSPACENAVS = 4;

        /// <summary>
        /// RPM applied when SetDisplay3D runs. Initialise seeds it from vs.rpm, SetRPMValue clamps
        /// it to vs.maxrpm, and it reaches ledHost only through SetDisplay3D.
        /// </summary>
        private int RPMvalue;

        private const int TEXTURE_BACK_COLOUR = 4210752; //0x404040

        public voxie_inputs_t ins = new voxie_inputs_t();
        public vxl_state_t vs = new vxl_state_t();        //struct we use to talk with ledHost
        public vxl_state_t vs_dummy = new vxl_state_t();  //used for reporting from ledwin

        /// <summary>
        /// Initialise passes this name to ledWin.SetProgName, so SetProgramName changes the window
        /// only when it is called before Initialise.
        /// </summary>
        public string progamName = "LedWin CS_Bridge:" + VXU_VERSION_NUMBERS.VXU_MAJOR_VERSION + "." + VXU_VERSION_NUMBERS.VXU_MINOR_VERSION + "." + VXU_VERSION_NUMBERS.VXU_REVISION_VERSION;

        public void SetProgramName(string name)
        {
            progamName = name;
        }
        /// <summary>
        /// True once both native libraries are mapped, whether or not Initialise has run.
        /// </summary>
        public bool isLoaded()
        {
            return LedHostHandle != IntPtr.Zero && LedWinHandle != IntPtr.Zero;
        }
        public bool isInitialised()
        {
            return b_initialised;
        }

        #endregion SETUP

        #region FLAGS
        /// <summary>
        /// Set by SetMouseToNav. update_spacenavs forwards mouse input to nav sendMouseToNavID only
        /// when this is true and the ID is zero or more.
        /// </summary>
        private bool sendMouseToNav = false;
        private int sendMouseToNavID = -1;

        /// <summary>
        /// Bit n of this field is the flag with VXU_FLAG_IDS value n, so its mask is 1 &lt;&lt; n.
        /// It starts at 0 and is read by GetFilePath, Unload, LogToFile, ReportFlags, DisplayFlags
        /// and GetDLLPathInfo.
        /// </summary>
        int currentFlags = 0;
        /// <summary>
        /// For each VXU_FLAG_IDS member, copies the matching bit of flags into currentFlags,
        /// setting or clearing it. Bits with no matching member are ignored, so they stay 0.
        /// Example: if only members with values 0 and 2 exist and flags is 0b111, bits 0 and 2 end
        /// up set and bit 1 stays clear. The search flags matter only if they are set before Load,
        /// because GetFilePath reads them during the search.
        /// </summary>
        public void SetVXUBridgeFlags(int flags)
        {
            foreach (VXU_FLAG_IDS flagID in System.Enum.GetValues(typeof(VXU_FLAG_IDS)))
            {
                int bitNumber = (1 << (int)flagID);
                if ((flags & bitNumber) != 0)
                {
                    currentFlags |= bitNumber;
                }
                else
                {
                    currentFlags &= ~bitNumber;
                }
            }

            // The log line is written after the update, so a call that sets
            // VXU_FLAG_DoNotLogToFile already suppresses its own log line.
            LogToFile($"VXU FLAGS UPDATED, now set to {currentFlags}");
        }

        public int GetVXUBridgeFlags()
        {
            return currentFlags;
        }
        #endregion FLAGS

        #region LOADING & DLL STUFF
        /// <summary>
        /// Returns a readable status string. A missing file is reported through the returned
        /// string, while a failure to map a library is logged and rethrown. A second call while
        /// loaded keeps the existing libraries and only reports versions.
        /// </summary>
        public string Load()
        {
            try
            {
                if (!isLoaded()) //if we are not loaded already begin initial file searches
                {
                    //START OF LOG ENTRY
                    LogToFile(String.Format("\n*** VX_CS_BRIDGE START VER {0} {1} {2} on {3} ***", VXU_VERSION_NUMBERS.VXU_MAJOR_VERSION, VXU_VERSION_NUMBERS.VXU_MINOR_VERSION, VXU_VERSION_NUMBERS.VXU_REVISION_VERSION, DateTime.Now));

                    //Get DLLs
                    LogToFile("Finding DLLs and Settings...");

                    // The three searches run in this order and stop at the first missing file, so
                    // when LedHost.dll is missing, LedWin.dll is not looked for.
                    if (ledHostDllPath == "")
                    {
                        ledHostDllPath = GetFilePath("LedHost.dll");                                      //Try Find LedHost.DLL
                        if (ledHostDllPath == "")
                        {
                            System.Diagnostics.Debug.WriteLine("LedHost.DLL not found");
                            LogToFile("LedHost.DLL not found");
                            return "LedHost.DLL not found";
                        }
                    }
                    if (ledHostIni == "")
                    {
                        // At this point the ini only has to be found. Its path is logged during
                        // Initialise, where vs.rpm read back from ledHost is taken as the ini
                        // value.
                        ledHostIni = GetFilePath("LedHost.ini");                                          //Try Find LedHost.ini File
                        if (ledHostIni == "")
                        {
                            System.Diagnostics.Debug.WriteLine("LedHost.Ini not found");
                            LogToFile("LedHost.Ini not found");
                            return "LedHost.ini not found";
                        }
                    }
                    if (ledWinDllPath == "")
                    {
                        ledWinDllPath = GetFilePath("LedWin.dll");                                        //Try Find LedWin.DLL
                        if (ledWinDllPath == "")
                        {
                            System.Diagnostics.Debug.WriteLine("LedWin.DLL not found");
                            LogToFile("LedWin.DLL not found");
                            return "LedWin.DLL not found";
                        }
                    }
                }
                else //we are already loaded, so indicate that to the user/log (useful if trying to do multiple loads/inits intentionally
                {
                    LogToFile("LedHost.DLL & LedWin.DLL already loaded");
                    System.Console.Write("LedHost.DLL & LedWin.DLL already loaded");
                    return (GetVersion() + "\n " + GetIVersion() + "\nLedHost.DLL & LedWin.DLL already loaded"); //keep the live host and window
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised in GetFilePath, such as from the registry lookup, become the
                // returned message instead of propagating.
                LogToFile(ex.Message); //this would happen if we failed to find files, add log entry saying this
                return ex.Message;
            }


            //Load in both of our delegates object and dlls

            //Load & set up LedHost
            LogToFile("LedHost Loading... " + ledHostDllPath);

            // A fresh LedHostCS is built on every load. Unload disposes the previous one.
            ledHost = new LedHostCS();

            LogToFile("new Ledhost Made");

            try                                                                                                           //load dll and map delegates
            {
                // LoadLedHostCS returns the native module handle that isLoaded and Unload rely on.
                LedHostHandle = ledHost.LoadLedHostCS(ledHostDllPath);
            }
            catch (Exception ex)
            {
                LogToFile("Error setting up delegates: " + ex.Message);
                throw;
            }
            // On a first load ledWin is still null here, so GetDLLPathInfo leaves out the LedWin
            // section.
            LogToFile("DLLS Found and Loaded Successfully:\nStringInfo:" + GetDLLPathInfo());

            /////                                                 Set up, Load & check we have all LedWin delegates
            try                                                                                                           //Make new delegates and map them
            {
                ledWin = new LedWinCS(ledWinDllPath);  // We are going to load on init, as we need our flags to have been set
            }
            catch (Exception ex)
            {
                LogToFile("Error creating LedWin instance / Mapping Delegates: " + ex.Message);
                throw;
            }
            LogToFile("new LedWin Made");


            // Until this handle is stored, isLoaded stays false, and a later Load would search for
            // and map both libraries again.
            LedWinHandle = ledWin.GetLedWinDLLHandle();
            return (GetVersion() + "\n " + GetIVersion() + "\nRuntime DLLs and Settings found and loadded successfully"); //return version, we are loaded if we get this far
        }

        public string GetIVersion()
        {
            return string.Format("VXUB I C#-Bridge.DLL Interface version: {0}.{1}.{2}", VXU_VERSION_NUMBERS.VXU_MAJOR_VERSION, VXU_VERSION_NUMBERS.VXU_MINOR_VERSION, VXU_VERSION_NUMBERS.VXU_REVISION_VERSION);
        }

        /// <summary>
        /// GetVersion and GetIVersion use the same VXU_VERSION_NUMBERS constants and differ only in
        /// their label.
        /// </summary>
        public string GetVersion()
        {
            return string.Format("VXUB C#-Bridge.DLL version: {0}.{1}.{2}", VXU_VERSION_NUMBERS.VXU_MAJOR_VERSION, VXU_VERSION_NUMBERS.VXU_MINOR_VERSION, VXU_VERSION_NUMBERS.VXU_REVISION_VERSION);
        }

        /// <summary>
        /// Maps a library with LoadLibrary after normalising its path separators. The incoming
        /// handle value is ignored and replaced by the result. A failure is logged and thrown with
        /// the Win32 error code and the path.
        /// </summary>
        public IntPtr LoadDLL(string path, IntPtr handle)
        {
            path = path.Replace("\\", "/"); //LoadLibrary needs this oddly               load 2 dll and error check success
            // Two passes collapse runs of slashes. Example: a////b becomes a//b after the first
            // pass and a/b after the second.
            path = path.Replace("//", "/");
            path = path.Replace("//", "/");

            handle = NativeMethods.LoadLibrary(path);

            if (handle == IntPtr.Zero)
            {
                int error_code = Marshal.GetLastWin32Error();
                LogToFile($"Failed to load library! errorcode = {error_code} path = {path}");
                throw new Exception($"Failed to load library (ErrorCode: {error_code}). Path = {path}");
            }
            return handle;
        }

        /// <summary>
        /// Resolves fileName by trying, in turn, the working directory, each directory of the user
        /// PATH, each directory of the machine PATH, and the folder named by the
        /// ZALNERIX_RUNTIME_PATH registry value. Flags can switch off the two PATH searches and the
        /// registry lookup. Returns an empty string when nothing matches. Each hit appends
        /// fileName=SOURCE; to DLLsFoundString, so repeated searches add further entries.
        /// </summary>
        internal string GetFilePath(string fileName) {
            string filePath = "";

            // The check is relative, so it succeeds only when the file is in the current working
            // directory or fileName already carries a path.
            if (System.IO.File.Exists(fileName))
            {
                filePath = fileName ?? "";
                DLLsFoundString = DLLsFoundString + fileName + "=LOCAL;";
                LogToFile(fileName + " found in local directory, " + filePath);
                return filePath;
            }

            if (filePath == "" && (currentFlags & (1 << (int)VXU_FLAG_IDS.VXU_FLAG_DoNotSearchPaths)) == 0)
            {
                // A missing variable yields an empty array, so the loop does nothing. The first
                // directory that holds the file wins.
                string[] userPaths = Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.User)?.Split(';') ?? new string[0];
                foreach (string directory in userPaths)
                {
                    if (System.IO.File.Exists(directory + "\\" + fileName))
                    {
                        filePath = directory + "\\" + fileName;
                        DLLsFoundString = DLLsFoundString + fileName + "=USR_PATH_ENV;";
                        LogToFile(fileName + " found usr in path env var, " + filePath);
                        break;
                    }
                }
                if (filePath != "")
                    return filePath;

                string[] systemPaths = Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.Machine)?.Split(';') ?? new string[0];
                foreach (string directory in systemPaths)
                {
                    if (System.IO.File.Exists(directory + "\\" + fileName))
                    {
                        filePath = directory + "\\" + fileName;
                        DLLsFoundString = DLLsFoundString + fileName + "=SYS_PATH_ENV;";
                        LogToFile(fileName + " found in sys path env var, " + filePath);
                        break;
                    }
                }
                if (filePath != "")
                    return filePath;
            }

            // Reached only when both PATH searches missed or were switched off.
            if (filePath == "" && (currentFlags & (1 << (int)VXU_FLAG_IDS.VXU_FLAG_DoNotSearchZALNERIXReg)) == 0)
            {
                using RegistryKey zalnerixSubKey = Registry.CurrentUser?.OpenSubKey(@"SOFTWARE\Sollarex\ZALNERIX");
                // On Windows the registry key must exist. On other systems the null key is
                // accepted and the value is read through Stubs.Registry.FileRegistry under the
                // same key path.
                if (zalnerixSubKey != null || !OperatingSystem.IsWindows())
                {
                    // The pattern match skips a missing value or one that is not a string, which
                    // leaves filePath empty.
                    if ((OperatingSystem.IsWindows() ? zalnerixSubKey.GetValue("ZALNERIX_RUNTIME_PATH") : Stubs.Registry.FileRegistry.GetValue(@"HKEY_CURRENT_USER\Software\Sollarex\ZALNERIX", "ZALNERIX_RUNTIME_PATH")) is string zalnerixPath)
                    {
                        string zalnerixFilePath = Path.Combine(zalnerixPath, fileName);
                        if (System.IO.File.Exists(zalnerixFilePath))
                        {
                            filePath = zalnerixFilePath;
                            DLLsFoundString = DLLsFoundString + fileName + "=REG_USR_RT;";
                            LogToFile(fileName + " found in user \\ software \\ zalnerix \\ runtime registry, " + filePath);
                        }
                    }
                }
            }

            // An empty string tells Load that the file was not found.
            return filePath;
        }
        #endregion LOADING & DLL STUFF

        #region INIT & UNISIT

        /// <summary>
        /// Gate for nearly every frame, draw and input call: it requires both libraries to be
        /// mapped and Initialise to have completed.
        /// </summary>
        protected bool isActive()
        {
            return (LedHostHandle != IntPtr.Zero && LedWinHandle != IntPtr.Zero && b_initialised);
        }

        /// <summary>
        /// Runs only when the bridge is not active, so a second call on an active bridge does
        /// nothing. The type argument is only written to the log.
        /// </summary>
        public void Initialise(int type = 0)
        {
            if (!isActive())
            {
                LogToFile($"\n** Intitialising (Initialise()) VX CS Bridge Type={type} **");

                // vs and ins start fresh here, so any values put into vs before Initialise by
                // SetGamma, SetDitherMode, ReplaceVxlState and similar calls are discarded before
                // ledHost fills vs.
                vs = new vxl_state_t();
                ins = new voxie_inputs_t();
                LedHostIniInitialised = ledHost.InitaliseLedHostCS(ref vs);

                LogToFile("ledHost.ini found " + ledHostIni + " calling vxl_init()");

                RPMvalue = vs.rpm; //set the rpm value to what is in the .INI

                LogToFile("Initialising LedWin.dll and setting flags");

                // Resolution and program name are pushed to ledWin before InitWindow is called.
                ledWin.SetXRes(1024);
                ledWin.SetYRes(1080);
                ledWin.SetProgName(progamName);
                ledWin.InitWindow();

                //See if we have a handle
                ledWin.TestHandle();

                //Get version info
                ledWin.SetVXLVersion(ledHost.GetVer());

                //allways allow escape to quit program
                ledWin.SetFlag((int)LW_FLAGS.LW_FLAG_VX_SDK_ESCQUIT, 1);

                //also set NAV deadzone and coordinate system
                aspectRatio.x = vs.xsiz / 64f;
                // Together with the line above: an xsiz of 128 and a ysiz of 192 give 2 for x and
                // 3 for y, and z then also takes 3.
                aspectRatio.y = vs.ysiz / 64f;
                aspectRatio.z = aspectRatio.y; //Always set to 'y' due to being the same for all V10/V20 LEDS
                // The 0.1 nav dead zone and centre-of-LED coordinates are starting values.
                // SetSpaceNavDeadZone and SetSpaceNavCoordinateSystem change them later.
                ledWin.SetNavDeadZone(0.1f);
                ledWin.SetNavCoordinateSystem((int)VX_NAV_COORDINATE_SYSTEM.VX_NAV_COORDINATE_SYSTEM_CENTRE_OF_LED);

                sdk_version = $"VxU Bridge: {VXU_VERSION_NUMBERS.VXU_MAJOR_VERSION}.{VXU_VERSION_NUMBERS.VXU_MINOR_VERSION}.{VXU_VERSION_NUMBERS.VXU_REVISION_VERSION} LedWin: {ledWin.GetBuildVersion()}";


                //DEBUG - LOG ALL DELEGATES
                Dictionary<string, bool> delegateDictHost = ledHost.GetDelegateStatus();
                // Each entry of both delegate dictionaries becomes one log line showing its name
                // and its bool value.
                LogToFile($"LEDHOST {ledHost.GetVer()} Delegate Report:");
                foreach (KeyValuePair<string, bool> kvp in delegateDictHost)
                {
                    LogToFile($"Delegate {kvp.Key} is {kvp.Value}");
                }

                Dictionary<string, bool> delegateDictWin = ledWin.GetDelegateStatus();
                LogToFile($"LEDWIN {ledWin.GetVersion()} Delegate Report:");
                foreach (KeyValuePair<string, bool> kvp in delegateDictWin)
                {
                    LogToFile($"Delegate {kvp.Key} is {kvp.Value}");
                }

                LogToFile($"Initialising done\nStringPath={GetDLLPathInfo()}\nSystem ready at {DateTime.Now}\n"); //log in the output

                b_initialised = true; //set bool we have been initialised to true (so we can stop user from using functions if we are not)
            }
        }

        /// <summary>
        /// Does nothing unless both libraries are mapped. An exception is logged and swallowed, so
        /// the remaining steps are skipped and the method still returns normally.
        /// </summary>
        public void Unload()
        {
            if (isLoaded())
            {
                LogToFile("\n** Unloading VX CS **");

                try
                {
                    // One empty FrameStart and FrameEnd pair runs against ledHost before shutdown,
                    // even when Initialise never ran.
                    ledHost.FrameStart(ref vs);
                    ledHost.FrameEnd(ref vs);
                    if (isInitialised())
                    {
                        Shutdown();   //Shut down
                        LogToFile("Closing LedHost.DLL window & disposing");
                        b_initialised = false; //Also need to un-initialise
                    }

                    // ledHost is disposed before its library is freed.
                    ledHost.Dispose();
                    while (NativeMethods.FreeLibrary(LedHostHandle)) 
                        ; //loop the freeing of the library (it keeps a reference count of each has been called)
                    LedHostHandle = IntPtr.Zero;      //Oh & make sure to pass it the handle back so we don't use any invalid handles
                    LogToFile("Freed LedHost.DLL handle and set Handle to IntPtr.Zero");

                    LogToFile("Closing LedWin.DLL window & disposing");
                    ledWin.UninitWindow();
                    // With VXU_FLAG_dontfreeonexit set, the LedWinCS object and its handle stay
                    // alive after the window is closed. Because LedHostHandle is zeroed, isLoaded
                    // still turns false.
                    if ((currentFlags & (1 << (int)VXU_FLAG_IDS.VXU_FLAG_dontfreeonexit)) != 0)
                    {
                        //if the user has forced us to not free the handle (for Python)
                        LogToFile("!Don't Free Handle On Exit is enabled. LedWin.Dll handle is not being freed!");
                    }
                    else
                    {
                        ledWin.Dispose();
                        while (NativeMethods.FreeLibrary(LedWinHandle)) { }; //loop the freeing of the library (it keeps a reference count of each has been called)
                        LedWinHandle = IntPtr.Zero;       //Oh & make sure to pass it the handle back so we don't use any invalid handles
                        ledWin = null;                    //its delegates point into the freed DLL (GetDLLPathInfo asks ledWin while loading again)
                        LogToFile("Freed LedWin.DLL handle ( ledWinCS.Dispose() )& Set Handle to IntPtr.Zero");
                    }

                    LogToFile("VX CS shutdown successful");
                }
                catch (Exception ex)
                {
                    LogToFile(ex.Message);
                }
            }
        }

        /// <summary>
        /// Ends the current frame, uninitialises ledHost and asks ledWin to quit its loop. It then
        /// clears b_initialised and resets vs and ins but keeps both libraries mapped, so
        /// Initialise can run again without another Load. An exception is logged and swallowed.
        /// </summary>
        public void Shutdown()
        {
            if (!isActive())
                return;
            try
            {
                LogToFile("Shutdown() called, shutting down, vxl_uninit() called");
                ledHost.FrameEnd(ref vs);
                ledHost.Uninit();

                int i = 0;
                ledWin.QuitLoop();
                // The counter bounds the wait: Breath is called at most 2000 times, stopping early
                // when it returns non-zero, and shutdown then carries on whatever Breath reported.
                while (ledWin.Breath() == 0 && i < 2000)
                {
                    i++;
                }

                b_initialised = false; //Now unitialised
                vs = new vxl_state_t();
                ins = new voxie_inputs_t();

                LogToFile("Zeroing vxl_state");
            }

            catch (Exception ex)
            {
                LogToFile(ex.Message);
            }

        }
        #endregion INIT & UNISIT

        #region RENDERING FUNCS

        //VXU RENDERING FUNCTIONS

        //Draw functions

        public void DisableNormalLighting()
        {
            // Ignored by this runtime: the call returns at once.
            return;
        }

        /// <summary>
        /// Empty body. Boxes, cubes, heightmaps, textured and lit meshes, recordings, menus and dot
        /// size all accept their arguments here and draw or store nothing.
        /// </summary>
        public void DrawBox(ref point3d min, ref point3d max, int fill, int colour)
        {
        }

        public void DrawCube(ref point3d pp, ref point3d pr, ref point3d pd, ref point3d pf, int flags, int col)
        {
        }

        /// <summary>
        /// Outlines the volume in colour 7 through ledHost.DrawPVox, whose arguments are depth,
        /// height and angle. It has no isActive guard. FrameStart calls it when vs.drawbord is 1 or
        /// LW_FLAG_DRAWBORDER is set.
        /// </summary>
        public void DrawGuidelines()
        {
            //if more than one xy, also draw more than one xy set, i'm assuming the centre is actually floor squared/ 2 as it was different
            int xyStep = 0;
            int x = 0;
            int y = 0;
            int z = 0;
            int val = 0; //used to state +1 or -1
            int zVal = 0; //used for the z values (0,125,250...)

            const int col = 7;

            //loop through all 3 of the possible surfaces
            for (x = 0; x < vs.zsiz; x++)
            {
                // Steps of size minus one visit only the two extremes: with a ysiz of 128, z takes
                // 0 and 127. Likewise y takes 0 and xsiz - 1, so for each angle x from 0 to zsiz -
                // 1, four voxels are set at the inner and outer depth and at the lowest and
                // highest height.
                for (z = 0; z < vs.ysiz; z += vs.ysiz - 1)
                { //ySize - 1 allows this to work with 128/160/192/355Sq
                    for (y = 0; y < vs.xsiz; y += vs.xsiz - 1)
                    { //xSize - 1 : represents the 'top/back(y = 0)/bottom works for all 4 Sizes
                        ledHost.DrawPVox(ref vs, y, z, x, col);
                    }
                }
            }

            y = 0;

            // xyStep scales the second pass: it is 1 when xsiz is 128 and 4 for any other size.
            if (vs.xsiz == 128)
            {
                xyStep = 1;//work out a multiplier for if we are > 128sq, i.e a bigger LED
            }
            else
            {
                xyStep = 4;
            }
            //now draw bottom
            for (x = 0; x < vs.zsiz; x += 128 * xyStep)
            {
                // The enclosing loop starts a line at angles 0, 128 * xyStep, 256 * xyStep and so
                // on below zsiz. Depth is fixed at 0 and every height from 0 to ysiz - 1 is
                // visited.
                for (z = 0; z < vs.ysiz; z++)
                {
                    // val takes -1 and then 1, mirroring each height to both sides of the start
                    // angle. Example with xyStep 1 and x 0: height 5 is drawn at angles -5 and 5.
                    for (val = -1; val <= 1; val += 2) //gives us -1,1
                    {
                        zVal = z * val * xyStep + x; //allows us to loop on the lower/front of the LED, and keep all values the same as top
                        ledHost.DrawPVox(ref vs, 0, z, zVal, col);
                    }
                }
            }
        }

        public void DrawHeightmap(ref tiletype texture, ref point3d pp, ref point3d pr, ref point3d pd, ref point3d pf, int colorkey, int min_height, int flags)
        {
        }

        /// <summary>
        /// Draws a Box in Polar Coordinates
        /// </summary>
        /// <param name="depthX0">Depth/Distance From Centre (0-508)</param>
        /// <param name="heightY0">Height From Centre (-INT_MAX-INT_MAX)</param>
        /// <param name="angleZ0">Angle With Centre of LED as 0 Degrees (0-65535)</param>
        /// <param name="depthX1">Depth/Distance From Centre (0-508)</param>
        /// <param name="heightY1">Height From Centre (-INT_MAX-INT_MAX)</param>
        /// <param name="angleZ1">Angle With Centre of LED as 0 Degrees (0-65535)</param>
        /// <param name="col">Colour to fill the box with (uint in hex format)</param>
        public void DrawPBox(int depthX0, int heightY0, int angleZ0, int depthX1, int heightY1, int angleZ1, int col)
        {
            if (!isActive())
                return;

            // C# % keeps the sign of the left operand: 13 becomes 5 and 8 becomes 0, but -3 stays
            // -3 and reaches ledHost unchanged. DrawPVox and DrawPText reduce the colour the same
            // way.
            col = (col % 8);
            ledHost.DrawPBox(ref vs, depthX0, heightY0, angleZ0, depthX1, heightY1, angleZ1, col);
        }

        /// <summary>
        /// Draws a Single Voxel in Polar Coordinates
        /// </summary>
        /// <param name="depthX">Depth/Distance From Centre (0-508)</param>
        /// <param name="heightY">Height From Centre (-INT_MAX-INT_MAX)</param>
        /// <param name="angleZ">Angle With Centre of LED as 0 Degrees (0-65535)</param>
        /// <param name="col">Colour to fill the box with (uint in hex format)</param>
        public void DrawPVox(int depthX, int heightY, int angleZ, int col)
        {
            if (!isActive())
            {
                return;
            }

            col = (col % 8); //turn into a colour between 0-7
            ledHost.DrawPVox(ref vs, depthX, heightY, angleZ, col);
        }

        public void DrawPText(ref tiletype custFont, int depthX, int heightY, int angleZ, int size, int col, string msg)
        {
            if (!isActive())
                return;

            col = (col % 8);
            if (custFont.first_pixel == custFont.pitch && custFont.pitch == custFont.width && custFont.width == custFont.height) //test if custfont is a 1D tile, use default if it is
            {
                ledHost.DrawPTxt(ref vs, ref nullTT, depthX, heightY, angleZ, size, col, msg);
                return;
            }

            ledHost.DrawPTxt(ref vs, ref custFont, depthX, heightY, angleZ, size, col, msg);
        }

        /// <summary>
        /// Checks isActive and then draws nothing.
        /// </summary>
        public void DrawLetters(ref point3d pp, ref point3d pr, ref point3d pd, int col, byte[] text)
        {
            if (!isActive())
                return;
        }

        public void DrawLine(ref point3d min, ref point3d max, int col)
        {
            if (!isActive())
                return;
            // min and max are passed as the line's two endpoints, component by component.
            ledHost.DrawLine(ref vs, min.x, min.y, min.z, max.x, max.y, max.z, col);
        }


        public void DrawLitTexturedMesh(ref tiletype texture, poltex[] vertices, int vertice_count, int[] indices, int indice_count, int flags, int ambient_col)
        {
        }

        /// <summary>
        /// Loads an image file into the caller's tile through ledWin.ExtKlibKpzload and returns its
        /// result, or -1 before Initialise.
        /// </summary>
        public int LoadImg2Tile(string filePath, ref tiletype TileToPopulate)
        {
            if (!isActive())
            {
                return -1;
            }

            return ledWin.ExtKlibKpzload(filePath, ref TileToPopulate);
        }

        /// <summary>
        /// Converts values in place from coordinate system FROM to TO through ledWin. Returns false
        /// when the bridge is not active.
        /// </summary>
        public bool Transform3DCoordinates(int FROM, int TO, ref point3d values)
        {
            if (!isActive())
            {
                return false;
            }
            return ledWin.VxlMath_TransformCoordinates(FROM, TO, ref values);
        }

        /// <summary>
        /// Returns ledWin's axis value for the world direction in the given coordinate system, or 0
        /// when the bridge is not active.
        /// </summary>
        public float TransformGet3DAxis(int WorldDirection, int CoordinateSystem, ref point3d value)
        {
            if (!isActive())
            {
                return 0f;
            }
            return ledWin.VxlMath_TransformGetAxis(WorldDirection, CoordinateSystem, ref value);
        }

        /// <summary>
        /// Wraps each pol_t in a poltex with u and v set to 0 and draws it with nullTT, so the
        /// polygon is untextured. pt must hold at least pt_count entries.
        /// </summary>
        public void DrawPolygon(pol_t[] pt, int pt_count, int col)
        {
            if (!isActive())
                return;

            poltex[] poltexArray = new poltex[pt_count];
            for (int i = 0; i < pt_count; i++)
            {
                poltexArray[i] = new poltex();
                poltexArray[i].x = pt[i].x;
                poltexArray[i].y = pt[i].y;
                poltexArray[i].z = pt[i].z;
                poltexArray[i].u = 0f;
                poltexArray[i].v = 0f;
            }
            ledHost.DrawPolygon(ref vs, ref nullTT, poltexArray, pt_count, col);
        }

        /// <summary>
        /// Passes the caller's vertices and tile to ledHost as they are. Unlike DrawQuad, it does
        /// not test the tile for the four-equal-fields case.
        /// </summary>
        public void DrawPolygonTextured(poltex[] pt, ref tiletype texture, int pt_count, int col)
        {
            if (!isActive())
                return;
            ledHost.DrawPolygon(ref vs, ref texture, pt, pt_count, col);
        }



        /// <summary>
        /// Builds a rectangle centred on pos. Its right axis comes from yaw, its down axis from yaw
        /// and pitch, and both axes are then turned by roll before the rectangle is drawn as a
        /// four-vertex polygon. width and height are half extents, so the quad spans 2 * width by 2
        /// * height. Returns -1 when not active, 1 when drawn untextured and 0 when drawn with the
        /// texture.
        /// </summary>
        public int DrawQuad(
            ref tiletype texture,
            ref point3d pos,
            float width,
            float height,
            float yawDegrees,
            float pitchDegrees,
            float rollDegrees,
            int hexColour,
            float uValue,
            float vValue)
        {
            if (!isActive())
            {
                return -1;
            }

            int return_value = 0;
            poltex[] pp = new poltex[4];


            point3d rVec = new point3d();
            point3d dVec = new point3d();

            float tv1, tv2;

            float yawRadians = yawDegrees * (float)Math.PI / 180;   //important to convert the angles from degrees to radians before you use them in the Math.Cos and Math.Sin functions
            float pitchRadians = pitchDegrees * (float)Math.PI / 180;
            float rollRadians = rollDegrees * (float)Math.PI / 180;

            // With yaw 0 the right axis is (1,0,0), and with yaw 90 it is about (0,1,0). Before
            // roll it always lies in the horizontal plane.
            rVec.x = (float)Math.Cos(yawRadians);
            rVec.y = (float)Math.Sin(yawRadians);
            rVec.z = 0f;

            // The down axis is the right axis turned 90 degrees within the plane, shortened by
            // cos(pitch) and tilted by -sin(pitch). Example: yaw 0 with pitch 0 gives (0,1,0), and
            // pitch 90 gives about (0,0,-1).
            tv1 = (float)Math.Cos(pitchRadians);
            dVec.x = -rVec.y * tv1;
            dVec.y = rVec.x * tv1;
            dVec.z = -(float)Math.Sin(pitchRadians);
            // The roll angle, in radians, is handed to ledWin together with both axes by
            // reference, and ledWin updates rVec and dVec.
            ledWin.VxlMath_RotateVectors(rollRadians, ref rVec, ref dVec, false);

            for (int i = 0; i < 4; i++)
            {
                // The corner signs trace the rectangle in order: corner 0 is (+w,-h), 1 is
                // (-w,-h), 2 is (-w,+h) and 3 is (+w,+h). u is uValue on the +w side and 0 on the
                // other, and v is vValue on the +h side, so texture coordinates run from 0 to
                // uValue and from 0 to vValue across the quad.
                if (((i + 1) & 2) != 0) { tv1 = -width; pp[i].u = 0f; } else { tv1 = width; pp[i].u = uValue; }
                if ((i & 2) == 0) { tv2 = -height; pp[i].v = 0f; } else { tv2 = height; pp[i].v = vValue; }

                pp[i].x = rVec.x * tv1 + dVec.x * tv2 + pos.x;
                pp[i].y = rVec.y * tv1 + dVec.y * tv2 + pos.y;
                pp[i].z = rVec.z * tv1 + dVec.z * tv2 + pos.z;
                // Vertex colour stays 0, and hexColour goes to DrawPolygon as the polygon colour.
                pp[i].col = 0;

            }

            if (texture.first_pixel == texture.pitch && texture.pitch == texture.width && texture.width == texture.height) //test if custfont is a 1D tile, use default if it is
            {
                ledHost.DrawPolygon(ref vs, ref nullTT, pp, 4, hexColour);
                return_value = 1; //show we are drawing a Quad (NON-TEXTURED)
            }
            else
            {
                ledHost.DrawPolygon(ref vs, ref texture, pp, 4, hexColour);
                return_value = 0; //show we are drawing a textured quad
            }
            return return_value;

        }

        /// <summary>
        /// issol is handed straight to ledHost. DrawSphereBulk and DrawSphereBulkCnt always pass 0
        /// for it.
        /// </summary>
        public void DrawSphere(ref point3d position, float radius, int issol, int colour)
        {
            if (!isActive())
                return;
            ledHost.DrawSphere(ref vs, position.x, position.y, position.z, radius, issol, colour);
        }

        /// <summary>
        /// Draws every entry of vertices as a sphere with the same radius, each in its own col.
        /// </summary>
        public void DrawSphereBulk(poltex[] vertices, float radius)
        {
            if (!isActive())
                return;
            for (int i = 0; i < vertices.Length; i++)
            {
                ledHost.DrawSphere(ref vs, vertices[i].x, vertices[i].y, vertices[i].z, radius, 0, vertices[i].col);
            }
        }

        /// <summary>
        /// Works like DrawSphereBulk but stops after sphereCount spheres. A negative count, the
        /// default, draws them all. Example: 5 vertices with a count of 3 draw indices 0 to 2.
        /// </summary>
        public void DrawSphereBulkCnt(poltex[] vertices, float radius, int sphereCount = -1)
        {
            if (!isActive())
                return;
            int i = 0;
            foreach (poltex voxel in vertices)
            {
                if (sphereCount >= 0 && i >= sphereCount)
                    break;

                ledHost.DrawSphere(ref vs, voxel.x, voxel.y, voxel.z, radius, 0, voxel.col);
                i++;
            }
        }

        public void DrawTexturedMesh(ref tiletype texture, poltex[] vertices, int vertice_count, int[] indices, int indice_count, int flags)
        {
        }

        private void RenderBatch()
        {
        }

        /// <summary>
        /// flags picks the drawing path. -3 draws in 10000-voxel batches, each from its own thread;
        /// -2 draws the same batches one after another; -1 draws everything in one batch; 0 draws
        /// voxel by voxel with DrawVox. Any other value draws nothing. The batch paths skip
        /// vertices whose v is -1 or whose col is 0 and stage the rest in the shared voxelBatch
        /// arrays.
        /// </summary>
        public void DrawUntexturedMesh(poltex[] vertices, int vertice_count, int[] indices, int indice_count, int flags, int colour)
        {
            if (!isActive())
                return;

            // i and v are shared by every path. v counts the voxels kept for the current batch and
            // becomes the count handed to DrawVox_Batch.
            int i = 0;
            int v = 0; //used to count VALID voxels

            if (flags == -3)
            {
                object lockObject = new object();
                int batchSize = 10000;
                // The -3 and -2 paths set the batch arrays to exactly 10000 entries, shrinking
                // them if an earlier call grew them.
                if (batchSize != voxelBatchX.Length)
                {
                    Array.Resize(ref voxelBatchX, batchSize);
                    Array.Resize(ref voxelBatchY, batchSize);
                    Array.Resize(ref voxelBatchZ, batchSize);
                    Array.Resize(ref voxelBatchCol, batchSize);
                }
                int batchNo = 0;

                // Example: 25000 vertices give 3 batches, covering indices 0 to 9999, 10000 to
                // 19999 and 20000 to 24999. The last batch is cut short by the vertice_count
                // check.
                int numBatches = (int)Math.Ceiling((float)vertice_count / batchSize);
                Thread[] threads = new Thread[numBatches];

                for (batchNo = 1; batchNo < numBatches + 1; batchNo++)
                {
                    int threadBatchNo = batchNo; //each thread its own batch; they share the batch arrays, so one fills and draws at a time
                    threads[batchNo - 1] = new Thread(() =>
                    {
                        // The lock lets only one thread fill and draw at a time, so batches reach
                        // ledHost one by one in whatever order the threads take the lock. i and v
                        // are captured variables that every thread writes.
                        lock (lockObject)
                        {
                            v = 0;
                            for (i = threadBatchNo * batchSize - batchSize;
                                i < threadBatchNo * batchSize;
                                i++)
                            {

                                if (i >= vertice_count)
                                    break;

                                if (!((vertices[i].v == -1 || vertices[i].col == 0)))
                                { //if either error checks return as true: do not add it to the array (ignoring any removed voxels from NS)
                                    voxelBatchX[v] = vertices[i].x;
                                    voxelBatchY[v] = vertices[i].y;
                                    voxelBatchZ[v] = vertices[i].z;
                                    voxelBatchCol[v] = vertices[i].col;
                                    v++;
                                }
                            }
                            // This path passes 1 as the last argument, while the -2 and -1 paths
                            // pass 0.
                            ledHost.DrawVox_Batch(ref vs, ref voxelBatchX[0], ref voxelBatchY[0], ref voxelBatchZ[0], ref voxelBatchCol[0], v, 1);
                        }
                    });
                    threads[batchNo - 1].Start();
                }
                // Every thread is joined before the method continues, so all batches have been
                // drawn by the time it returns.
                foreach (Thread thread in threads)
                {
                    thread.Join();
                }
            }
            // This if is not chained to the -3 block. After -3 the checks below still run, and
            // they fall through to the flags != 0 return.
            if (flags == -2)
            {
                int worker = 0;
                int batchSize = 10000;
                if (batchSize != voxelBatchX.Length)
                {
                    Array.Resize(ref voxelBatchX, batchSize);
                    Array.Resize(ref voxelBatchY, batchSize);
                    Array.Resize(ref voxelBatchZ, batchSize);
                    Array.Resize(ref voxelBatchCol, batchSize);
                }
                int batchNo = 0;

                int numBatches = (int)Math.Ceiling((float)vertice_count / batchSize);

                for (batchNo = 1; batchNo < numBatches + 1; batchNo++)
                {
                    v = 0;
                    for (i = batchNo * batchSize - batchSize;
                        i < batchNo * batchSize;
                        i++)
                    {

                        if (i >= vertice_count)
                            break;

                        if (!((vertices[i].v == -1 || vertices[i].col == 0)))
                        { //if either error checks return as true: do not add it to the array (ignoring any removed voxels from NS)
                            voxelBatchX[v] = vertices[i].x;
                            voxelBatchY[v] = vertices[i].y;
                            voxelBatchZ[v] = vertices[i].z;
                            voxelBatchCol[v] = vertices[i].col;
                            v++;
                        }
                    }
                    ledHost.DrawVox_Batch(ref vs, ref voxelBatchX[0], ref voxelBatchY[0], ref voxelBatchZ[0], ref voxelBatchCol[0], v, worker);
                }
            }
            else if (flags == -1)
            {
                //if batch draw, run once on a single thread, with i_ledHost Draw_Batch and end, no threading etc
                //we should have an array of size vertice_count already that has already been initialised (resized if need be in Python Wrapper)
                //so we are allways writing to it.

                if (vertice_count > voxelBatchX.Length)
                {
                    // Here the arrays only grow, to vertice_count. They are not shrunk when a
                    // smaller mesh follows.
                    Array.Resize(ref voxelBatchX, vertice_count);
                    Array.Resize(ref voxelBatchY, vertice_count);
                    Array.Resize(ref voxelBatchZ, vertice_count);
                    Array.Resize(ref voxelBatchCol, vertice_count);
                }
                //now copy the voxels into the array, ready for final drawing
                for (i = 0;
                    i < vertice_count;
                    i++)
                {
                    if (!((vertices[i].v == -1 || vertices[i].col == 0)))
                    { //if either error checks return as true: do not add it to the array
                        voxelBatchX[v] = vertices[i].x;
                        voxelBatchY[v] = vertices[i].y;
                        voxelBatchZ[v] = vertices[i].z;
                        voxelBatchCol[v] = vertices[i].col;
                        v++;
                    }
                }
                vertice_count = v; //we always need to treat as if i_vertice_count is the minimum, otherwise this errors badly and we end up drawing voxels past the array
                if (vertice_count >= voxelBatchX.Length)
                    vertice_count = voxelBatchX.Length;

                //and batch draw
                ledHost.DrawVox_Batch(ref vs, ref voxelBatchX[0], ref voxelBatchY[0], ref voxelBatchZ[0], ref voxelBatchCol[0], vertice_count, 0);
            }

            // Only flags equal to 0 reaches the per-voxel loop. i is still 0 here because no batch
            // path ran.
            if (flags != 0)
                return;

            foreach (poltex voxel in vertices)
            {
                // vertice_count caps how many voxels are drawn, and a negative count draws every
                // vertex. Unlike the batch paths, this loop filters nothing out.
                if (vertice_count >= 0 && i >= vertice_count)
                    break;
                ledHost.DrawVox(ref vs, vertices[i].x, vertices[i].y, vertices[i].z, vertices[i].col);
                i++;

            }
        }

        public void DrawVoxel(ref point3d position, int col)
        {
            if (!isActive())
                return;
            ledHost.DrawVox(ref vs, position.x, position.y, position.z, col);
        }

        /// <summary>
        /// Bulk draw a array of positions, all in the same colour
        /// </summary>
        /// <param name="positions">Point3d Array</param>
        /// <param name="voxel_count">Number of Voxels in Array</param>
        public void DrawVoxelBatch(ref point3d[] positions, int voxel_count, int colour)
        {
            if (!isActive())
                return;

            int type = 0;
            if (!isActive())
                return;

            // The batch arrays grow to voxel_count when needed and never shrink here. positions
            // must hold at least voxel_count entries.
            if (voxel_count > voxelBatchX.Length)
            {
                Array.Resize(ref voxelBatchX, voxel_count);
                Array.Resize(ref voxelBatchY, voxel_count);
                Array.Resize(ref voxelBatchZ, voxel_count);
                Array.Resize(ref voxelBatchCol, voxel_count);
            }

            //fill temporary voxel memory with  data
            for (int i = 0; i < voxel_count; i++)
            {
                voxelBatchX[i] = positions[i].x;
                voxelBatchY[i] = positions[i].y;
                voxelBatchZ[i] = positions[i].z;
                voxelBatchCol[i] = colour;
            }
            //draw voxel batch with a thread type draw
            ledHost.DrawVox_Batch(ref vs, ref voxelBatchX[0], ref voxelBatchY[0], ref voxelBatchZ[0], ref voxelBatchCol[0], voxel_count, type);

        }
        //so we can pass in the colours
        public void DrawVoxels(ref point3d[] positions, int voxel_count, ref int[] colours)
        {
            // type 0 is the mode argument for DrawVox_Batch, the same as in DrawVoxelBatch.
            int type = 0;

            if (!isActive())
                return;

            // After the arrays grow to voxel_count, the first voxel_count colours are copied in
            // one call and the positions are split into the X, Y and Z arrays. Both inputs must
            // hold at least voxel_count entries.
            if (voxel_count > voxelBatchX.Length)
            {
                Array.Resize(ref voxelBatchX, voxel_count);
                Array.Resize(ref voxelBatchY, voxel_count);
                Array.Resize(ref voxelBatchZ, voxel_count);
                Array.Resize(ref voxelBatchCol, voxel_count);
            }

            //copy over our colour array
            Array.Copy(colours, voxelBatchCol, voxel_count);

            //fill temporary voxel memory with  data
            for (int i = 0; i < voxel_count; i++)
            {
                voxelBatchX[i] = positions[i].x;
                voxelBatchY[i] = positions[i].y;
                voxelBatchZ[i] = positions[i].z;
            }

            //draw voxel batch with a thread type draw
            ledHost.DrawVox_Batch(ref vs, ref voxelBatchX[0], ref voxelBatchY[0], ref voxelBatchZ[0], ref voxelBatchCol[0], voxel_count, type);

        }

        public void EndRecording()
        {
        }

        /// <summary>
        /// Closes the frame begun by FrameStart: ledHost.FrameEnd finishes the volume, and if
        /// ledWin grants direct draw on its tile, the tile is cleared, ledHost renders vs into it
        /// from the emulator camera, and the page flips. When StartDirectDraw returns anything
        /// other than 1, nothing is rendered or flipped this frame.
        /// </summary>
        public void FrameEnd()
        {
            if (!isActive())
                return; //don't let them be loaded, and not initialised, we wont render it, 

            ledHost.FrameEnd(ref vs);

            if (ledWin.StartDirectDraw(ref ledWin.GetTT()) == 1)
            {
                // With LW_FLAG_USE_DD_BUFFER set, the tile keeps its earlier content. Otherwise it
                // is filled with colour 0 over its full width and height.
                if (!ledWin.IsFlagSet((int)LW_FLAGS.LW_FLAG_USE_DD_BUFFER))
                {
                    ledWin.DrawRectFill(0, 0, ledWin.GetTT().width.ToInt32(), ledWin.GetTT().height.ToInt32(), 0);
                }

                ledWin.StopDirectDraw();


                // This amounts to: LW_FLAG_EXCLUSIVE_LED not set, or rpm at most 0. So with the
                // exclusive flag set and an rpm above 0, the emulator view is not rendered into
                // the tile.
                if (!ledWin.IsFlagSet((int)LW_FLAGS.LW_FLAG_EXCLUSIVE_LED) || (vs.rpm <= 0 && ledWin.IsFlagSet((int)LW_FLAGS.LW_FLAG_EXCLUSIVE_LED)))
                {
                    ledHost.Rend2D(ref vs, ref ledWin.GetTT(), ledWin.GetEmuHAng(), ledWin.GetEmuVAng(), ledWin.GetEmuDist());
                }

                ledWin.NextPage();
            }
        }

        /// <summary>
        /// navCount is the running sum of the NavRead results. Each further slot is read only while
        /// the sum is at least that slot's index. Example: results 1, 1 and 0 read navs 0 to 2,
        /// leave navCount at 2 and skip slot 3. The same thresholds decide which slots are handed
        /// to ledWin.
        /// </summary>
        private void update_spacenavs()
        {
            navCount = ledHost.NavRead(0, ref spacenavs[0]); //nav id = 0 grab nav 1 into the array
            if (navCount > 0)
                navCount += ledHost.NavRead(1, ref spacenavs[1]); //nav id = 1 grab nav 2 into the array
            if (navCount > 1)
                navCount += ledHost.NavRead(2, ref spacenavs[2]); //nav id = 2 grab nav 3 into the array 
            if (navCount > 2)
                navCount += ledHost.NavRead(3, ref spacenavs[3]); //nav id = 3 grab nav 4 into the array

            ledWin.SetNavCount(navCount);

            // Slot 0 is always handed over, even when no nav answered.
            ledWin.ReplaceNavInputStruct(0, spacenavs[0]);
            if (navCount > 0)
                ledWin.ReplaceNavInputStruct(1, spacenavs[1]);
            if (navCount > 1)
                ledWin.ReplaceNavInputStruct(2, spacenavs[2]);
            if (navCount > 2)
                ledWin.ReplaceNavInputStruct(3, spacenavs[3]);

            //spoof mouse to nav
            if (sendMouseToNav && sendMouseToNavID >= 0)
                ledWin.SendMouseInputToNav(sendMouseToNavID);
        }

        /// <summary>
        /// Begins a frame, to be paired with FrameEnd. Returns 0 normally, 1 when not active, 2
        /// when ledWin.Breath threw (ledHost.FrameStart is then skipped) and 3 when Breath returned
        /// -1. In the last case the ledHost frame start and the guidelines still run first.
        /// </summary>
        public int FrameStart()
        {
            if (!isActive())
            {
                return 1;
            }

            // Nav state is pushed to ledWin before Breath runs.
            update_spacenavs();

            //check and handle breath
            int breathReturn = 0;
            try
            {
                breathReturn = ledWin.Breath();

            } catch
            {
                return 2;
                
            }

            //call FrameStart on LedHost (which will converts the Voxel Geo, and process Nav)
            ledHost.FrameStart(ref vs);

            //next check if we need to draw guidelines
            if (vs.drawbord == 1 || ledWin.IsFlagSet((int)LW_FLAGS.LW_FLAG_DRAWBORDER))
            {
                // Guidelines are drawn after ledHost.FrameStart, so they belong to the frame that
                // has just begun.
                DrawGuidelines();
            }

            if (breathReturn == -1)
            {
                return 3;
            }
            return 0;
        }

        /// <summary>
        /// Has no isActive guard. It refreshes ledWin's window data and then returns posX, posY,
        /// resX and resY, in that order.
        /// </summary>
        public int[] GetEmuWindowInfo()
        {
            ledWin.UpdateWindowSizeInfo();
            int[] info = new int[4];
            info[0] = ledWin.currentWindowPosX;
            info[1] = ledWin.currentWindowPosY;
            info[2] = ledWin.currentWindowResX;
            info[3] = ledWin.currentWindowResY;

            return info;
        }

        #endregion rendering funcs

        #region VXFUNCS
        /// <summary>
        /// Returns a new array on each call, so changing it does not alter aspectRatio.
        /// </summary>
        public float[] GetAspectRatio()
        {
            return new float[] { aspectRatio.x, aspectRatio.y, aspectRatio.z };
        }
        #endregion

        #region GETFUNCS
        /// <summary>
        /// Returns xsiz, ysiz and zsiz from vs, or three zeros when the bridge is not active.
        /// </summary>
        public int[] GetLEDSizeDimensions()
        {
            int[] size = new int[3];
            if (!isActive())
            {
                return size;
            }
            size[0] = vs.xsiz;
            size[1] = vs.ysiz;
            size[2] = vs.zsiz;
            return size;
        }

        /// <summary>
        /// Trigger axes are tested first and read through GetJoyTriggerValue. The four stick axes
        /// go to GetJoyAxisValue with the axis code unchanged, and any other code returns 0.
        /// </summary>
        public float GetAxis(int axis, int joyID)
        {
            if (!isActive())
                return 0f;

            //axes 4 and 5 are the triggers
            if (axis == (int)VX_JOY_AXIS_CODES.JOY_AXIS_LEFT_TRIGGER)
                return ledWin.GetJoyTriggerValue(joyID, (int)VX_JOY_TRIGGER_CODES.JOY_LEFT_TRIGGER);
            if (axis == (int)VX_JOY_AXIS_CODES.JOY_AXIS_RIGHT_TRIGGER)
                return ledWin.GetJoyTriggerValue(joyID, (int)VX_JOY_TRIGGER_CODES.JOY_RIGHT_TRIGGER);

            switch (axis)
            {
                case (int)VX_JOY_AXIS_CODES.JOY_AXIS_LEFT_STICK_X:
                case (int)VX_JOY_AXIS_CODES.JOY_AXIS_LEFT_STICK_Y:
                case (int)VX_JOY_AXIS_CODES.JOY_AXIS_RIGHT_STICK_X:
                case (int)VX_JOY_AXIS_CODES.JOY_AXIS_RIGHT_STICK_Y:
                    return ledWin.GetJoyAxisValue(joyID, axis);
                default:
                    return 0f;
            }
        }
        public bool GetButtonOnDown(int button, int joyID)
        {
            if (!isActive())
                return false;

            return ledWin.GetJoyButtonOnDown(joyID, button) == 1;
        }
        /// <summary>
        /// Behaves the same as GetButtonOnDown. Every joystick button query counts only a result of
        /// exactly 1 as true.
        /// </summary>
        public bool GetButtonDown(int button, int joyID)
        {
            if (!isActive())
                return false;

            return GetButtonOnDown(button, joyID);
        }
        public bool GetButton(int button, int joyID)
        {
            if (!isActive())
                return false;

            return ledWin.GetJoyButtonIsDown(joyID, button) == 1;
        }
        public bool GetButtonUp(int button, int joyID)
        {
            if (!isActive())
                return false;

            return ledWin.GetJoyButtonOnUp(joyID, button) == 1;
        }

        /// <summary>
        /// Return values when not active differ: this setter gives -1, while the other joystick
        /// setters give 0.
        /// </summary>
        public int SetJoyOrientation(int joyID, float orientationDegrees)
        {
            if (!isActive())
                return -1;

            return ledWin.SetJoyOrientation(joyID, orientationDegrees);
        }
        public float GetJoyOrientation(int joyID)
        {
            if (!isActive())
                return 0f;

            return ledWin.GetJoyOrientation(joyID);
        }

        public int SetJoyAPI(int joyAPIType)
        {
            if (!isActive())
                return 0;

            return ledWin.SetJoyAPIType(joyAPIType);
        }

        public int GetJoyAPI()
        {
            if (!isActive())
                return 0;

            return ledWin.GetJoyAPIType();
        }

        public int SetJoyDeadZone(float newJoyDeadZoneValue)
        {
            if (!isActive())
                return 0;

            return ledWin.SetJoyDeadZone(newJoyDeadZoneValue);
        }
        public float GetJoyDeadZone()
        {
            if (!isActive())
                return 0f;

            return ledWin.GetJoyDeadZone();
        }

        public int SetJoyVibration(int joyID, float leftMotorSpeed, float rightMotorSpeed)
        {
            if (!isActive())
                return 0;

            return ledWin.SetJoyVibration(joyID, leftMotorSpeed, rightMotorSpeed);
        }

        public int GetJoyAxisInversion(int joyID, int axisCode)
        {
            if (!isActive())
                return 0;

            return ledWin.GetJoyAxisInversion(joyID, axisCode);
        }

        public void SetJoyAxisInversion(int joyID, int axisCode, int value)
        {
            if (!isActive())
                return;
            ledWin.SetJoyAxisInversion(joyID, axisCode, value);
        }

        public int GetColorMode()
        {
            return 0; // 'i think' this is always 24bit
        }

        /// <summary>
        /// SetDensity stores whole numbers, so SetDensity(2.7) followed by GetDensity returns 2.
        /// </summary>
        public float GetDensity()
        {
            if (!isActive())
            {
                return 0f;
            }
            return vs.dithresh;
        }

        /// <summary>
        /// Needs only Load, not Initialise.
        /// </summary>
        public long GetDLLVersion()
        {
            if (!isLoaded()) return 0;

            return ledHost.GetVer();
        }

        /// <summary>
        /// These setters write vs directly once the libraries are loaded, and ledHost sees the
        /// change through the next call that passes vs. Initialise and Shutdown replace vs, which
        /// drops such settings.
        /// </summary>
        public void SetDitherMode(int value)
        {
            if (!isLoaded()) return;
            vs.dithmode = value;
        }

        public int GetDitherMode()
        {
            if (!isLoaded()) return -1;
            return vs.dithmode;
        }

        public void SetTextureFilterMode(int value)
        {
            if (!isLoaded()) return;
            vs.drawbilin = value;
        }

        public int GetTextureFilterMode()
        {
            if (!isLoaded()) return -1;
            return vs.drawbilin;
        }

        /// <summary>
        /// Always -1, and SetDotSize stores nothing.
        /// </summary>
        public int GetDotSize()
        {
            return -1;
        }

        /// <summary>
        /// The emulator camera getters return 0 when not active. FrameEnd feeds the same three
        /// values to Rend2D.
        /// </summary>
        public float GetEmulatorDistance()
        {
            if (!isActive())
            {
                return 0f;
            }
            return ledWin.GetEmuDist();
        }

        public float GetEmulatorHorizontalAngle()
        {
            if (!isActive())
            {
                return 0f;
            }
            return ledWin.GetEmuHAng();
        }

        public float GetEmulatorVerticalAngle()
        {
            if (!isActive())
            {
                return 0f;
            }
            return ledWin.GetEmuVAng();
        }

        /// <summary>
        /// True only when ledWin reports exactly 1.
        /// </summary>
        public bool IsLedWinFocused()
        {
            if (!isActive())
                return false;

            return ledWin.IsWindowFocused() == 1;
        }

        /// <summary>
        /// Always reports the circle shape, and SetClipShape ignores its argument.
        /// </summary>
        public int GetClipShape()
        {
            return (int)VX_CLIP_SHAPE.VX_CLIP_SHAPE_CIRCLE;
        }

        public void SetClipShape(int newValue)
        {
            return;
        }

        /// <summary>
        /// Builds a new set on each call that names the members this runtime exposes, so callers
        /// can test for a name with Contains.
        /// </summary>
        public HashSet<string> GetFeatures()
        {
            return new HashSet<string>{
            "VxL Runtime Features",
            "GetLedHostHandle",
            "GetLedWinHandle",
            "ReplaceVxlState",
            "GetVxlState",
            "ScreenDrawPix",
            "ScreenDrawHLine",
            "ScreenDrawLine",
            "ScreenDrawCircle",
            "ScreenDrawRectangleFill",
            "ScreenDrawCircleFill",
            "ScreenDrawTile",
            "DrawSprite",
            "SetFlag",
            "SetFlags",
            "GetFlags",
            "IsFlagSet",
            "DebugBar",
            "ReportFlags",
            "ReportKeyboard",
            "ReportMouse",
            "ReportNav",
            "ReportVoxieWind",
            "ReportVxlState",
            "ReportVoxieFrame",
            "ReportVPS",
            "ReportJoy",
            "Load",
            "Unload",
            "isLoaded",
            "GetDLLPathInfo",
            "SetProgramName",
            "GetVersion",
            "GetIVersion",
            "GetTime",
            "GetDeltaTime",
            "Initialise",
            "Shutdown",
            "isInitialised",
            "SetVXUBridgeFlags",
            "GetVXUBridgeFlags",
            "FrameStart",
            "FrameEnd",
            "SetDisplay2D",
            "SetDisplay3D",
            "SetRPMValue",
            "GetRPMValue",
            "GetRPMMaxValue",
            "SetCentralRotationOffset",
            "GetCentralRotationOffset",
            "SetAspectRatio",
            "GetAspectRatio",
            "GetLEDSizeDimensions",
            "SetColorMode",
            "GetColorMode",
            "DrawGuidelines",
            "DrawLetters",
            "DrawBox",
            "DrawTexturedMesh",
            "DrawUntexturedMesh",
            "DrawSphereBulk",
            "DrawSphereBulkCnt",
            "DrawSphere",
            "DrawVoxel",
            "DrawVoxelBatch",
            "DrawVoxels",
            "DrawCube",
            "DrawLine",
            "DrawPolygon",
            "DrawPolygonTextured",
            "DrawHeightmap",
            "DrawPVox",
            "DrawPBox",
            "DrawPText",
            "DrawQuad",
            "GetKeyState",
            "GetKey",
            "GetKeyUp",
            "GetKeyDown",
            "GetKeyDownTime",
            "GetMousePosition",
            "GetMouseButton",
            "GetMouseButtonDown",
            "GetMouseButtonUp",
            "GetMouseScreenPos",
            "GetMouseState",
            "GetMouseLocation",
            "SetMouseToNav",
            "SetMouseInputToRaw",
            "IsMouseInputRaw",
            "GetButton",
            "GetButtonOnDown",
            "GetButtonDown",
            "GetButtonUp",
            "GetAxis",
            "SetJoyOrientation",
            "GetJoyOrientation",
            "SetJoyAPI",
            "GetJoyAPI",
            "SetJoyDeadZone",
            "GetJoyDeadZone",
            "SetJoyVibration",
            "GetJoyAxisInversion",
            "SetJoyAxisInversion",
            "GetSpaceNavPosition",
            "GetSpaceNavRotation",
            "GetSpaceNavButton",
            "GetSpaceNavButtonDown",
            "GetSpaceNavButtonUp",
            "SetSpaceNavOrientation",
            "GetSpaceNavOrientation",
            "SetSpaceNavDeadZone",
            "GetSpaceNavDeadZone",
            "SetSpaceNavInternalID",
            "GetSpaceNavInternalID",
            "SetSpaceNavCoordinateSystem",
            "GetSpaceNavCoordinateSystem",
            "GetVolume",
            "SetVolume",
            "LogToFile",
            "LogToScreen",
            "LogToScreenExt",
            "GetDLLVersion",
            "GetSDKVersion",
            "GetClipShape",
            "SetClipShape",
            "GetExternalRadius",
            "SetExternalRadius",
            "GetInternalRadius",
            "SetInternalRadius",
            "MenuReset",
            "MenuAddTab",
            "MenuAddText",
            "MenuAddButton",
            "MenuAddVerticleSlider",
            "MenuAddHorizontalSlider",
            "MenuAddEdit",
            "MenuUpdateItem",
            "SetEmuWindowPos",
            "SetEmuWindowRes",
            "GetEmuWindowInfo",
            "SetEmulatorHorizontalAngle",
            "SetEmulatorVerticalAngle",
            "SetEmulatorDistance",
            "GetEmulatorHorizontalAngle",
            "GetEmulatorVerticalAngle",
            "GetEmulatorDistance",
            "IsLedWinFocused",
            "DrawLitTexturedMesh",
            "StartRecording",
            "EndRecording",
            "GetVCB",
            "ExportPLY",
            "SetDotSize",
            "GetDotSize",
            "SetGamma",
            "GetGamma",
            "SetDensity",
            "GetDensity",
            "SetDitherMode",
            "GetDitherMode",
            "SetTextureFilterMode",
            "GetTextureFilterMode",
            "DisableNormalLighting",
            "SetNormalLighting",
            "VXBrightenCol",
            "VXTweenCol",
            "VXColorHexDivide",
            "VXRandomPos",
            "VXRandomCol",
            "LoadImg2Tile",
            "Transform3DCoordinates",
            "TransformGet3DAxis",
        };

        }

        /// <summary>
        /// Asks ledHost for its handle instead of returning the LedHostHandle field. Before
        /// Initialise it gives IntPtr.Zero even when Load succeeded. GetLedWinHandle follows the
        /// same rule.
        /// </summary>
        public IntPtr GetLedHostHandle()
        {
            if (!isActive())
            {
                return IntPtr.Zero;
            }

            return ledHost.GetLedHostCSHandle();
        }

        public IntPtr GetLedWinHandle()
        {
            if (!isActive())
            {
                return IntPtr.Zero;
            }
            return ledWin.GetLedWinDLLHandle();
        }

        /// <summary>
        /// Replaces vs without any guard. The next ledHost call uses the new value, and Initialise
        /// or Shutdown later overwrite it.
        /// </summary>
        public void ReplaceVxlState(ref vxl_state_t vsl)
        {
            vs = vsl;
        }

        public vxl_state_t GetVxlState()
        {
            return vs;
        }

        /// <summary>
        /// The screen draw calls paint 2D pixels through ledWin and are ignored before Initialise.
        /// </summary>
        public void ScreenDrawPix(int x, int y, int col)
        {
            if (!isActive())
            {
                return;
            }
            ledWin.DrawPixel(x, y, col);
        }

        public void ScreenDrawHLine(int x0, int x1, int y, int col)
        {
            if (!isActive())
            {
                return;
            }
            ledWin.DrawHLine(x0, x1, y, col);
        }

        public void ScreenDrawLine(int x0, int y0, int x1, int y1, int col)
        {
            if (!isActive())
            {
                return;
            }
            ledWin.DrawLine(x0, y0, x1, y1, col);
        }

        public void ScreenDrawCircle(int xc, int yc, int r, int col)
        {
            if (!isActive())
            {
                return;
            }
            ledWin.DrawCircle(xc, yc, r, col);
        }

        public void ScreenDrawRectangleFill(int x0, int y0, int x1, int y1, int col)
        {
            if (!isActive())
            {
                return;
            }
            ledWin.DrawRectFill(x0, y0, x1, y1, col);
        }

        public void ScreenDrawCircleFill(int x, int y, int r, int col)
        {
            if (!isActive())
            {
                return;
            }
            ledWin.DrawCircleFill(x, y, r, col);
        }

        /// <summary>
        /// A tile whose first_pixel, pitch, width and height are all equal is skipped without
        /// drawing.
        /// </summary>
        public void ScreenDrawTile(ref tiletype tile, int xPos, int yPos)
        {
            if (!isActive())
            {
                return;
            } //don't let them be loaded, and not initialised, we wont render it, 

            //not sure if we need this or if i_ledWin.DrawTile() handles it
            if (tile.first_pixel == tile.pitch && tile.pitch == tile.width && tile.width == tile.height) //test if custfont is a 1D tile, use default if it is
            {
                return;
            }
            ledWin.DrawTile(ref tile, xPos, yPos);
        }

        /// <summary>
        /// Draws an animated sprite of the default ZALNERIX size (128/160/192/355)
        /// </summary>
        /// <param name="fileName">Path as a String to a supported spriteset (gif)</param>
        /// <param name="pos">The position in 3d space</param>
        /// <param name="rVec">a forward vector for the sprite</param>
        /// <param name="dVec">a right vector for the sprite</param>
        /// <param name="fVec">a down vector for the sprite</param>
        /// <param name="colour">A colour to apply to the sprite (XRGB), set to 0xFF00FF for none</param>
        /// <returns>[not sure on return codes] -1 fail (not able to load), 1 success</returns>
        public int DrawSprite(string fileName, ref point3d pos, ref point3d rVec, ref point3d dVec, ref point3d fVec, int colour)
        {
            if (!isActive())
            {
                return -1;
            }

            // The trailing 0f is a fixed extra argument to ledHost.DrawSprite, and its result is
            // passed back unchanged.
            return ledHost.DrawSprite(ref vs, fileName, ref pos, ref rVec, ref dVec, ref fVec, colour, 0f);
        }

        /// <summary>
        /// Draws a vertical gauge with ledWin: a background rectangle, grid lines with labels for
        /// types 0 and 1, and a fill whose height and colour follow where currentVal lies between
        /// minVal and maxVal. Returns that position as a percentage, for example 80 for a
        /// currentVal of 80 in the range 0 to 100. Types 0 and 1 are 25 by 200 pixels; types 2 and
        /// 3 are 10 by 50 without labels, and type 3 draws a thin marker instead of a fill.
        /// </summary>
        public double DebugBar(int posx, int posy, double currentVal, double maxVal, double minVal, string text, int type)
        {
            if (!isActive())
            {
                return 0.0;
            }

            float _x = posx;
            float _y = posy;
            int _sizeX = 25;
            int _sizeY = 200;

            if (type == 2 || type == 3)
            {
                _sizeX = 10;
                _sizeY = 50;
            }
            int baseColor = TEXTURE_BACK_COLOUR;
            int gridColor = 0x808080;
            int[] stepColor = new int[] { 0xFFFFFF, 0x00FF90, 0x00FF00, 0x90FF00, 0xFFFF00, 0xFF0000 };
            int textColor = 0x00FFFF;

            // Type 1 reverses the palette order: the lowest band uses stepColor[5] set to
            // 0x00FF00, and every band from above 0.75 upward uses 0xFF0000.
            if (type == 1)
            {
                stepColor[5] = 0x00FF00;
                stepColor[4] = 0x90FF00;
                stepColor[3] = 0xFFFF00;
                stepColor[2] = 0xFF0000;
                stepColor[1] = 0xFF0000;
                stepColor[0] = 0xFF0000;
            }

            // Example: min 0, max 100 and current 80 give a fraction of 0.8.
            double fraction = (currentVal - minVal) / (maxVal - minVal);

            float quarterRange = (float)(maxVal - minVal) / 4f;
            // Grid labels run from top to bottom. For a range of 0 to 100 they read 100, 75, 50,
            // 25 and 0, drawn gridStep pixels apart (50 pixels for the tall bar).
            double[] steps = new double[] { maxVal, minVal + quarterRange * 3.0f, minVal + quarterRange * 2.0f, minVal + quarterRange, minVal };

            int gridStep = _sizeY / 4;

            ledWin.DrawRectFill((int)_x + 10, (int)_y, (int)_x + 10 + _sizeX, (int)_y + _sizeY, baseColor);

            for (int i = 0; i < 5; i++)
            {
                if (type < 2)
                {
                    ledWin.DrawHLine((int)_x + 10, (int)_x + 50, (int)_y + gridStep * i, gridColor);
                }
                if (type < 2)
                {
                    LogToScreenExt((int)_x + 50, (int)_y + gridStep * i - 5, 0xFFFF80, -1, $"{steps[i]}");
                }
            }

            textColor = stepColor[5];

            // Bands use the absolute fraction: above 0.25, above 0.5, above 0.75, from 0.95 and
            // above 1.1 each pick the next colour, and the last test that passes wins. Example:
            // 0.8 selects stepColor[2], and so does -0.8.
            if (Math.Abs(fraction) > 0.25) { textColor = stepColor[4]; }
            if (Math.Abs(fraction) > 0.5) { textColor = stepColor[3]; }
            if (Math.Abs(fraction) > 0.75) { textColor = stepColor[2]; }
            if (Math.Abs(fraction) >= 0.95) { textColor = stepColor[1]; }
            if (Math.Abs(fraction) > 1.1) { textColor = stepColor[0]; }

            if (type < 2)
            {
                LogToScreenExt((int)_x, (int)_y + _sizeY + 5, textColor, -1, text);
            }
            if (type < 2)
            {
                LogToScreenExt((int)_x, (int)_y + _sizeY + 15, textColor, -1, $"{currentVal} {fraction * 100.0} %");
            }

            double cappedFraction = fraction;

            // Only the top is capped, at 1.1, so a full bar can reach 10% above the gauge.
            // Negative fractions are not capped.
            if (cappedFraction > 1.1)
            {
                cappedFraction = 1.1;
            }
            if (type < 3)
            {
                // The fill runs from the bottom edge up by sizeY times the fraction. With the tall
                // bar and 0.8, it spans y+40 to y+200.
                ledWin.DrawRectFill((int)_x + 10, (int)(_y + (_sizeY - (_sizeY * cappedFraction))), (int)_x + 10 + _sizeX, (int)_y + _sizeY, textColor);
            }
            else
            {
                // Type 3 halves the fraction and centres a band about 4 pixels high at sizeY/2
                // minus sizeY times that value. A fraction of 0.5 on the 50-pixel bar centres it
                // at about y+12.5.
                cappedFraction = cappedFraction / 2.0;
                ledWin.DrawRectFill((int)_x + 10, (int)(_y + (_sizeY / 2 - _sizeY * cappedFraction - 2.0)), (int)_x + 10 + _sizeX, (int)(_y + (_sizeY / 2 - _sizeY * cappedFraction + 2.0)), textColor);
            }

            return fraction * 100.0;
        }

        #endregion GETFUNCS

        #region REPORTFUNCS
        /// <summary>
        /// Report panels are drawn by ledWin at the given screen position and have no isActive
        /// guard. Every report except ReportVxlState passes vs_dummy with whatever it last held.
        /// </summary>
        public void ReportNav(int posX, int posY)
        {
            ledWin.Report(LW_REPORTS.LW_REPORT_SPACE_NAV, posX, posY, ref vs_dummy);
        }

        public void ReportVPS(int posX, int posY)
        {
            ledWin.Report(LW_REPORTS.LW_REPORT_VPS, posX, posY, ref vs_dummy);
        }

        public void ReportVxlState(int xPos, int yPos)
        {
            // vs is assigned to vs_dummy first, so the panel shows the current state without vs
            // itself being handed to ledWin.
            vs_dummy = vs;
            ledWin.Report(LW_REPORTS.LW_REPORT_VXL_STATE, xPos, yPos, ref vs_dummy);
        }

        public void ReportKeyboard(int posX, int posY)
        {
            ledWin.Report(LW_REPORTS.LW_REPORT_KEYBOARD, posX, posY, ref vs_dummy);
        }

        public void ReportMouse(int posX, int posY)
        {
            ledWin.Report(LW_REPORTS.LW_REPORT_MOUSE, posX, posY, ref vs_dummy);
        }
        public void ReportJoy(int posX, int posY)
        {
            ledWin.Report(LW_REPORTS.LW_REPORT_JOYSTICK, posX, posY, ref vs_dummy);
        }

        /// <summary>
        /// The flag methods forward to ledWin's own flag set, which is separate from the bridge's
        /// currentFlags, and they have no guard.
        /// </summary>
        public void SetFlags(int newFlagValue)
        {
            ledWin.SetFlags(newFlagValue);
        }

        public void SetFlag(int flag, int value)
        {
            ledWin.SetFlag(flag, value);
        }

        public int GetFlags()
        {
            return ledWin.GetFlags();
        }
        public bool IsFlagSet(int flagID) //read whether flagID is set
        {
            return ledWin.IsFlagSet(flagID);
        }

        /// <summary>
        /// Draws a panel at posX, posY, then one 10-pixel row per LW_FLAGS name and per
        /// VXU_FLAG_IDS name, and a final RPM row. The i-th name is shown beside bit i, so the
        /// labels match the bits only while each enum's values run 0, 1, 2 and so on in declaration
        /// order.
        /// </summary>
        public void ReportFlags(int posX, int posY)
        {
            int panelWidth = 360;
            int panelHeight = 110;

            string[] LW_FLAG_NAMES = Enum.GetNames(typeof(LW_FLAGS));
            string[] VXU_FLAG_NAMES = Enum.GetNames(typeof(VXU_FLAG_IDS));

            ScreenDrawRectangleFill(posX, posY, posX + panelWidth, posY + panelHeight, 0x00FF80);
            LogToScreenExt(posX, posY, 0xFFFF, -1, "VXL Flags -- Report");
            posY += 10;
            posY += 10;
            int i = 0;
            LogToScreenExt(posX, posY, 0xFFFF, -1, "LedWin Flags");
            posY += 10;
            foreach (string LW_FLAG_NAME in LW_FLAG_NAMES)
            {
                LogToScreenExt(posX, posY, 0xFFFFFF, -1, $"BitNo : {i} | {LW_FLAG_NAME.PadRight(40)} \t\t= {ledWin.IsFlagSet(i)}");
                posY += 10;
                i++;
            }
            i = 0;
            posY += 10;
            LogToScreenExt(posX, posY, 0xFFFF, -1, "VXU Bridge Flags");
            posY += 10;
            foreach (string VXU_FLAG_NAME in VXU_FLAG_NAMES)
            {
                LogToScreenExt(posX, posY, 0xFFFFFF, -1, $"BitNo : {i} | {VXU_FLAG_NAME.PadRight(40)} \t\t= {(currentFlags & (1 << i)) != 0}");
                posY += 10;
                i++;
            }

            LogToScreenExt(posX, posY, 0xFFFFFF, -1, $"RPM value : {RPMvalue}");



        }
        #endregion REPORTFUNCS

        #region KEYFUNCS
        /// <summary>
        /// Has no guard, so it returns vs.gammapow even before Initialise.
        /// </summary>
        public float GetGamma()
        {
            return vs.gammapow;
        }

        /// <summary>
        /// The key and mouse-button queries count only a status of exactly 1 as true.
        /// </summary>
        public bool GetKey(int keycode)
        {
            if (!isActive())
                return false;

            if (ledWin.GetKeyStatus(keycode) == 1)
                return true;

            return false;
        }

        public bool GetKeyDown(int keycode)
        {
            if (!isActive())
                return false;
            if (ledWin.GetKeyOnDown(keycode) == 1)
                return true;

            return false;
        }

        /// <summary>
        /// Always returns 0.0, because no hold time is kept.
        /// </summary>
        public double GetKeyDownTime(int keycode)
        {
            if (!isActive())
                return 0.0;
            return 0.0;
        }
        public int GetKeyState(int keycode)
        {
            if (!isActive())
                return -1;

            return ledWin.GetKeyState(keycode);
        }
        public bool GetKeyUp(int keycode)
        {
            if (!isActive())
                return false;

            if (ledWin.GetKeyOnUp(keycode) == 1)
                return true;

            return false;
        }

        public bool GetMouseButton(int button)
        {
            if (!isActive())
                return false;
            if (ledWin.GetMouButtonIsDown(button) == 1)
                return true;

            return false;
        }
        public bool GetMouseButtonDown(int button)
        {
            if (!isActive())
                return false;
            if (ledWin.GetMouButtonOnDown(button) == 1)
                return true;

            return false;
        }
        public bool GetMouseButtonUp(int button)
        {
            if (!isActive())
                return false;
            if (ledWin.GetMouButtonOnUp(button) == 1)
                return true;

            return false;
        }


        //ok so this (my current understanding) gets the CHANGE in the mouse since this last was used
        public float[] GetMousePosition()
        {
            // Callers must handle null, which is returned when the bridge is not active. Otherwise
            // the three ledWin deltas come back in x, y, z order.
            if (!isActive())
                return null;
            float[] location = new float[3];

            location[0] = ledWin.GetMouDeltaX();
            location[1] = ledWin.GetMouDeltaY();
            location[2] = ledWin.GetMouDeltaZ();
            return location;
        }

        /// <summary>
        /// Returns the x and y screen position, or null when the bridge is not active.
        /// </summary>
        public int[] GetMouseScreenPos()
        {
            if (!isActive())
                return null;

            int[] pos = new int[2];

            pos[0] = ledWin.GetMouPosX();
            pos[1] = ledWin.GetMouPosY();
            return pos;
        }

        //THESE Need some hexconvertion to be understood in python? returns { mi, mdx, mdy, mdz, mdw, mb, msx, msy, msz, msw, mdsx, mdsy, mdsz, mdsw }
        public vxl_mou_t GetMouseState()
        {
            if (!isActive())
                return new vxl_mou_t();
            return ledWin.GetMouStruct();
        }

        public int GetMouseLocation()
        {
            if (!isActive())
                return -1;
            return ledWin.GetMouLocation();
        }

        /// <summary>
        /// Has no guard and takes effect at the next FrameStart through update_spacenavs. The
        /// remainder keeps the sign, so a NavID of 5 becomes 1, but -1 stays -1 and
        /// update_spacenavs then ignores it.
        /// </summary>
        public void SetMouseToNav(bool enable, int NavID)
        {
            sendMouseToNav = enable;
            sendMouseToNavID = (NavID % MAXSPACENAVS); //NavID should go from 0-3 - should be fine, but just to make sure it's bound and cant break
        }

        //Set Mouse to send raw data (either through is or the VOXIE client)
        public void SetMouseInputToRaw(bool enable)
        {
            // Checks ledWin for null instead of isActive, so raw mode can be set after Load and
            // before Initialise.
            if (ledWin != null)
            {
                ledWin.SetMouRawInputMode(enable);
            }
        }

        public bool IsMouseInputRaw()
        {
            if (ledWin == null)
            {
                return false;
            }

            return ledWin.IsMouRawInputMode();
        }
        #endregion KEYFUNCS

        #region OTHER
        public string GetSDKVersion()
        {
            return sdk_version;
        }

        /// <summary>
        /// Builds a semicolon-separated line: bridge version and flags, interface version, the
        /// three paths and the LedHost version, the DLLsFoundString entries, and then the LedWin
        /// version, build and status when ledWin exists. ledHost must exist, because its version is
        /// read without a check.
        /// </summary>
        public string GetDLLPathInfo()
        {
            string loadedPaths = $"LedHost Path={ledHostDllPath};LedHostINI={ledHostIni};LedWin Path={ledWinDllPath};LedHost Ver={ledHost.GetVer()};";

            string ledWinInfo = string.Empty;
            if (ledWin != null)
            {
                ledWinInfo = $"LedWin Ver={ledWin.GetVersion()};LedWin Build={ledWin.GetBuildVersion()};" +
                    $"Status:IsIntalised={isInitialised()};" +
                    $"Status:IsLoaded={isLoaded()};Status:IsActive={this.isActive()};";
            }

            string bridgeInfo = $"{this.GetVersion()};" +
            $"Flags={currentFlags};";
            string interfaceInfo = this.GetIVersion() + ";";

            return bridgeInfo + interfaceInfo + loadedPaths + DLLsFoundString + ledWinInfo;
        }

        //Display a string of the current flags
        public string DisplayFlags()
        {
            string flags = "Current Flags:\n";

            foreach (VXU_FLAG_IDS flagID in System.Enum.GetValues(typeof(VXU_FLAG_IDS)))
            {
                bool isSet = (currentFlags & (1 << (int)flagID)) != 0;
                // Entries are appended one after another with no separator or line break between
                // them.
                flags += $"{flagID}: {(isSet ? "Set" : "Not Set")}";
            }
            return flags;
        }


        /// <summary>
        /// The nav button and axis queries read nav currentNavIndex and count only a result of
        /// exactly 1 as true.
        /// </summary>
        public bool GetSpaceNavButton(int buttonID)
        {
            if (!isActive())
            {
                return false;
            }
            return ledWin.GetNavButtonIsDown(currentNavIndex, (VX_NAV_BUTTON_CODES)buttonID) == 1;
        }

        public bool GetSpaceNavButtonDown(int buttonID)
        {
            if (!isActive())
            {
                return false;
            }
            return ledWin.GetNavButtonOnDown(currentNavIndex, (VX_NAV_BUTTON_CODES)buttonID) == 1;
        }

        public bool GetSpaceNavButtonUp(int buttonID)
        {
            if (!isActive())
            {
                return false;
            }
            return ledWin.GetNavButtonOnUp(currentNavIndex, (VX_NAV_BUTTON_CODES)buttonID) == 1;
        }


        public float[] GetSpaceNavPosition()
        {
            if (!isActive())
            {
                return null;
            }
            float[] position = new float[3];
            position[0] = ledWin.GetNavAxisValue(currentNavIndex, VX_NAV_AXIS_CODES.VXU_NAV_AXIS_CODE_POSITION_X);
            position[1] = ledWin.GetNavAxisValue(currentNavIndex, VX_NAV_AXIS_CODES.VXU_NAV_AXIS_CODE_POSITION_Y);
            position[2] = ledWin.GetNavAxisValue(currentNavIndex, VX_NAV_AXIS_CODES.VXU_NAV_AXIS_CODE_POSITION_Z);
            return position;
        }

        public float[] GetSpaceNavRotation()
        {
            if (!isActive())
            {
                return null;
            }
            float[] rotation = new float[3];
            rotation[0] = ledWin.GetNavAxisValue(currentNavIndex, VX_NAV_AXIS_CODES.VXU_NAV_AXIS_CODE_ROTATION_X);
            rotation[1] = ledWin.GetNavAxisValue(currentNavIndex, VX_NAV_AXIS_CODES.VXU_NAV_AXIS_CODE_ROTATION_Y);
            rotation[2] = ledWin.GetNavAxisValue(currentNavIndex, VX_NAV_AXIS_CODES.VXU_NAV_AXIS_CODE_ROTATION_Z);
            return rotation;
        }

        /// <summary>
        /// Orientation is set per nav through currentNavIndex. The dead zone and coordinate system
        /// below are set on ledWin without a nav index.
        /// </summary>
        public int SetSpaceNavOrientation(float degrees)
        {
            if (!isActive())
            {
                return 0;
            }
            return ledWin.SetNavOrientation(currentNavIndex, degrees);
        }
        public float GetSpaceNavOrientation()
        {
            if (!isActive())
            {
                return 0f;
            }
            return ledWin.GetNavOrientation(currentNavIndex);
        }

        //New deadzone value must be between 0.0f and 1.0f
        public void SetSpaceNavDeadZone(float newDeadZoneValue)
        {
            if (!isActive())
            {
                return;
            }
            ledWin.SetNavDeadZone(newDeadZoneValue);
        }
        public float GetSpaceNavDeadZone()
        {
            if (!isActive())
            {
                return 0f;
            }
            return ledWin.GetNavDeadZone();
        }

        //Sets what device to use (if you have more than 1)
        public int SetSpaceNavInternalID(int newSpaceNavIndex)
        {
            // Returns 1 and leaves the index unchanged when the bridge is not active or the index
            // is outside 0 to 3. Returns 0 on success.
            if (!isActive() || newSpaceNavIndex < 0 || newSpaceNavIndex > 3)
            {
                return 1;
            }

            currentNavIndex = newSpaceNavIndex;
            return 0;
        }
        /// <summary>
        /// When the bridge is not active it returns 1, the same value as nav index 1.
        /// </summary>
        public int GetSpaceNavInternalID()
        {
            if (!isActive())
            {
                return 1;
            }
            return currentNavIndex;
        }

        public void SetSpaceNavCoordinateSystem(int newCoordinateSystem)
        {
            if (!isActive())
            {
                return;
            }
            ledWin.SetNavCoordinateSystem(newCoordinateSystem);

        }
        public int GetSpaceNavCoordinateSystem()
        {
            if (!isActive())
            {
                return -1;
            }
            return ledWin.GetNavCoordinateSystem();
        }


        /// <summary>
        /// Returns 1 when not active, otherwise whatever ledHost.SavePly returns.
        /// </summary>
        public int ExportPLY(string filename)
        {
            if (!isActive())
            {
                return 1;
            }
            return ledHost.SavePly(ref vs, filename);
        }

        /// <summary>
        /// Checks isActive and returns, without writing a file.
        /// </summary>
        public void GetVCB(string filename, int fps)
        {
            if (!isActive())
                return;
        }

        public float GetVolume()
        {
            return 1f;
        }

        /// <summary>
        /// Drops every message while VXU_FLAG_DoNotLogToFile is set, without touching the file.
        /// After the first write, each message opens the file, appends one line and closes it
        /// again.
        /// </summary>
        public void LogToFile(string msg)
        {
            //If flag VXU_FLAG_DoNotLogToFile is set, do not write to file
            if ((currentFlags & (1 << (int)VXU_FLAG_IDS.VXU_FLAG_DoNotLogToFile)) != 0)
                return;

            if (!logFileInitialized)
            {
                // first write of this session starts a new file
                File.WriteAllText(logFileName, msg + Environment.NewLine);
                logFileInitialized = true;
                return;
            }
            using (StreamWriter writer = File.AppendText(logFileName))
            {
                writer.WriteLine(msg);
            }
        }

        /// <summary>
        /// Draws white text with a background of -1, while LogToScreenExt lets the caller choose
        /// both colours. Neither has a guard, so ledWin must exist.
        /// </summary>
        public void LogToScreen(int x, int y, string Text)
        {
            ledWin.DrawTxt(x, y, 0xFFFFFF, -1, Text);
        }

        public void LogToScreenExt(int x, int y, int colFG, int colBG, string Text)
        {
            ledWin.DrawTxt(x, y, colFG, colBG, Text);
        }

        public void MenuAddButton(int id, string text, int x, int y, int width, int height, int colour, int position)
        {
        }

        public void MenuAddEdit(int id, string text, int x, int y, int width, int height, int colour, bool hasFollowupButton = false)
        {
        }

        public void MenuAddHorizontalSlider(int id, string text, int x, int y, int width, int height, int colour, double initial_value, double min, double max, double minor_step, double major_step)
        {
        }

        public void MenuAddTab(string text, int x, int y, int width, int height)
        {
        }

        public void MenuAddText(int id, string text, int x, int y, int width, int height, int colour)
        {
        }

        public void MenuAddVerticleSlider(int id, string text, int x, int y, int width, int height, int colour, double initial_value, double min, double max, double minor_step, double major_step)
        {
        }



        public void MenuReset(MenuUpdateHandler menuUpdate, IntPtr userdata)
        {
        }

        public void MenuUpdateItem(int id, string st, int down, double v)
        {
        }

        /// <summary>
        /// Overrides the values Initialise derived until Initialise runs again. In this class only
        /// GetAspectRatio reads them.
        /// </summary>
        public void SetAspectRatio(float aspx, float aspy, float aspz)
        {
            aspectRatio.x = aspx;
            aspectRatio.y = aspy;
            aspectRatio.z = aspz;
        }

        public void SetColorMode(int colour)
        {
        }

        /// <summary>
        /// Truncates toward zero: 2.7 becomes 2 and -0.5 becomes 0. There is no guard, so a later
        /// Initialise replaces the value.
        /// </summary>
        public void SetDensity(float density)
        {
            vs.dithresh = (int)density;
            return;
        }

        /// <summary>
        /// Negative values are ignored and values above vs.maxrpm are clamped, so 1500 with a
        /// maxrpm of 1200 stores 1200. The display speed changes only when SetDisplay3D applies the
        /// value.
        /// </summary>
        public void SetRPMValue(int rpmValue)
        {
            if (rpmValue < 0)
            {
                return;
            }
            if (rpmValue > vs.maxrpm)
            {
                rpmValue = vs.maxrpm;
            }
            RPMvalue = rpmValue;
        }
        public int GetRPMValue()
        {
            return RPMvalue;
        }

        public int GetRPMMaxValue()
        {
            return vs.maxrpm;
        }

        /// <summary>
        /// Maps degrees onto a 16-bit turn: 90 gives 16384, 360 gives 0 after the mask and -90
        /// gives 49152.
        /// </summary>
        public void SetCentralRotationOffset(int newAngleDegree)
        {
            if (!isActive())
            {
                return;
            }
            vs.rotoffs16 = (newAngleDegree * 65536 / 360) & 65535;
        }

        public int GetCentralRotationOffset()
        {
            if (!isActive())
            {
                return -1;
            }
            // Inverse of the setter, with rounding: 16384 gives 90 and 49152 gives 270.
            return (int)Math.Round(vs.rotoffs16 * 360.0 / 65536);
        }

        /// <summary>
        /// Sets ledHost's rpm to 0 and always returns true. There is no guard, so ledHost must
        /// exist.
        /// </summary>
        public bool SetDisplay2D(int hibernateLeds)
        {
            ledHost.SetRPM(ref vs, 0);
            return true;
        }

        /// <summary>
        /// Applies the stored RPMvalue, which SetRPMValue only records.
        /// </summary>
        public bool SetDisplay3D()
        {
            ledHost.SetRPM(ref vs, RPMvalue);
            return true;
        }

        public void SetDotSize(int dotSize)
        {
        }

        public void SetEmuWindowPos(int xPos, int yPos)
        {
            if (!isActive())
            {
                return;
            }
            ledWin.MoveWindow(xPos, yPos);
        }

        public void SetEmuWindowRes(int xRes, int yRes)
        {
            if (!isActive())
            {
                return;
            }
            ledWin.SetWindowRes(xRes, yRes);
        }

        /// <summary>
        /// Returns the distance read back from ledWin after setting it, so the caller sees the
        /// value ledWin kept. The two angle setters below work the same way.
        /// </summary>
        public float SetEmulatorDistance(float distance)
        {
            if (!isActive())
            {
                return 0f;
            }
            ledWin.SetEmuDist(distance);
            return ledWin.GetEmuDist();
        }

        public float SetEmulatorHorizontalAngle(float radians)
        {
            if (!isActive())
            {
                return 0f;
            }
            ledWin.SetEmuHAng(radians);
            return ledWin.GetEmuHAng();
        }

        public float SetEmulatorVerticalAngle(float radians)
        {
            if (!isActive())
            {
                return 0f;
            }
            ledWin.SetEmuVAng(radians);
            return ledWin.GetEmuVAng();
        }

        public void SetGamma(float gamma) //the input is definitely 'correct' in the runtime!
        {
            vs.gammapow = gamma;
            return;
        }

        //This dosent exist in python, so not even including it for now.
        public void SetNormalLighting(float aspx, float aspy, float aspz)
        {
            return;
        }

        public void StartRecording(string filename, int fps)
        {
            return;
        }
        #endregion OTHER

        #region TIMING FUNCTIONS
        
        /// <summary>
        /// Timing values come from ledWin, and -1 signals that the bridge is not active.
        /// </summary>
        public double GetTime()
        {
            if (!isActive())
            {
                return -1.0;
            }
            return ledWin.GetTime();
        }

        public double GetDeltaTime()
        {
            if (!isActive())
            {
                return -1.0;
            }
            return ledWin.GetDeltaTime();
        }
        #endregion TIMING FUNCTIONS
        #region RANDOM INSTANCE VARS
        Encoding enc = Encoding.ASCII;

        private int[] RANDOM_COLOR = new int[] {
            16711918, 16711901, 16711884, 16711867, 16711850, 16711833, 16711816, 16711799, 16711782, 16711765,
            16711748, 16711731, 16711714, 16711697, 16711680, 16716032, 16720384, 16724736, 16729088, 16733440,
            16737792, 16742144, 16746496, 16750848, 16755200, 16759552, 16763904, 16768256, 16772608, 16776960,
            15662848, 14548736, 13434624, 12320512, 11206400, 10092288, 8978176, 7864064, 6749952, 5635840,
            4521728, 3407616, 2293504, 1179392, 65280, 65297, 65314, 65331, 65348, 65365,
            65382, 65399, 65416, 65433, 65450, 65467, 65484, 65501, 65518, 65535,
            61183, 56831, 52479, 48127, 43775, 39423, 35071, 30719, 26367, 22015,
            17663, 13311, 8959, 4607, 255, 1114367, 2228479, 3342591, 4456703, 5570815,
            6684927, 7799039, 8913151, 10027263, 11141375, 12255487, 13369599, 14483711, 15597823, 16711935 };

        //temporary voxel memory used for batch drawing
        private float[] voxelBatchX = new float[200];
        /// <summary>
        /// The four batch arrays start at 200 entries and are resized together, so index k in each
        /// array describes the same voxel. DrawUntexturedMesh, DrawVoxelBatch and DrawVoxels fill
        /// them and pass only element 0 by reference to ledHost together with a count.
        /// </summary>
        private float[] voxelBatchY = new float[200];
        private float[] voxelBatchZ = new float[200];
        private int[] voxelBatchCol = new int[200];

        #endregion RANDOM VARS
    }
}
