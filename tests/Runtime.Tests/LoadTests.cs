/*
 * Checks how RuntimeVXL finds and loads LedHost.dll, LedHost.ini and LedWin.dll, how it brings the
 * device up and down, and what it reports for flags, versions and transforms. Display(start:
 * false) gives a test folder holding the files with nothing loaded, so those tests call Load,
 * Initialise, Shutdown and Unload themselves, in that order. Display() with no arguments has
 * already been through Initialise. Results are read back through the runtime's getters and the
 * VXU_CS_BRIDGE.log file it writes.
 */
using System.Reflection;
using Sollarex;
using Stubs.Registry;
using Xunit;

namespace Runtime.Tests
{
    public class LoadTests
    {
        [Fact]
        public void Load_FindsTheFilesInTheCurrentFolderAndLoadsBoth()
        {
            using Display display = new Display(start: false);

            // Load returns a status string, and the bridge version appears at its start.
            string loaded = display.Vx.Load();

            Assert.StartsWith("VXUB C#-Bridge.DLL version: 0.6.0", loaded);
            Assert.True(display.Vx.isLoaded());
            string info = display.Vx.GetDLLPathInfo();
            // GetDLLPathInfo names each file together with where it was found; LOCAL means the
            // current folder.
            Assert.Contains("LedHost.dll=LOCAL;LedHost.ini=LOCAL;LedWin.dll=LOCAL;", info);
            Assert.Contains("LedHost Ver=100;", info);
            Assert.Contains("LedWin Build=1;", info);
        }

        // the app folder holds LedHost.dll and LedWin.dll too: Load looks only in the current folder (then PATH, registry)
        [Theory]
        [InlineData("LedHost.dll", "LedHost.DLL not found")]
        [InlineData("LedHost.ini", "LedHost.ini not found")]
        [InlineData("LedWin.dll", "LedWin.DLL not found")]
        public void Load_SaysWhichFileIsMissing(string missing, string message)
        {
            using Display display = new Display(start: false, leaveOut: missing);

            // Each missing file gets its own message and leaves the runtime unloaded.
            Assert.Equal(message, display.Vx.Load());
            Assert.False(display.Vx.isLoaded());
        }

        [Fact]
        public void Load_FromAnotherFolder_FindsTheFilesInTheRegistryStandInsRuntimeFolder()
        {
            using Display display = new Display(start: false);
            // The runtime path is written to the ZALNERIX_RUNTIME_PATH registry value, and the
            // current folder moves to an empty subfolder. After that, only the registry can lead
            // Load to the files.
            FileRegistry.SetValue(@"HKEY_CURRENT_USER\Software\Sollarex\ZALNERIX", "ZALNERIX_RUNTIME_PATH", display.Folder);
            Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(display.Folder, "elsewhere")).FullName);

            Assert.EndsWith("loadded successfully", display.Vx.Load());
            // REG_USR_RT marks files that were found through that registry value.
            Assert.Contains("LedHost.dll=REG_USR_RT;LedHost.ini=REG_USR_RT;LedWin.dll=REG_USR_RT;", display.Vx.GetDLLPathInfo());
        }

        [Fact]
        public void Initialise_TheDeviceTakesItsSettingsFromLedHostIni()
        {
            using Display display = new Display(start: false);
            RuntimeVXL vx = display.Vx;
            // The ini puts several key=value pairs on each line, separated by ';', and mixes in //
            // comments, tabs and two mod[] entries. It is written before Load and Initialise run.
            File.WriteAllText("LedHost.ini", "[LEDHOST]\n// Small\n\t// Panel Settings:\noffaxdist=0; hub75per=1; xsiz=128; ysiz=128; //total pixel dimensions\n" +
                "minrpm=100; defrpm=700; maxrpm=800; //RPM buttons\ngammapow=1.8;\t\t\t//Gamma\n" +
                "mod[0].x0=0; mod[0].y0=0; mod[0].xs=64; mod[0].ys=128; mod[0].rot=0; mod[0].rbswap=0;\n" +
                "mod[1].x0=64; mod[1].y0=0; mod[1].xs=64; mod[1].ys=128; mod[1].rot=2; mod[1].rbswap=1;\n");
            vx.Load();

            vx.Initialise();
            // xsiz and ysiz give the first two sizes, 128 and 128.
            Assert.Equal(new[] { 128, 128, 256 }, vx.GetLEDSizeDimensions());
            // The RPM value comes from defrpm (700) and the maximum from maxrpm (800).
            Assert.Equal((700, 800, 1.8f), (vx.GetRPMValue(), vx.GetRPMMaxValue(), vx.GetGamma()));
            vxl_state_t vs = vx.GetVxlState();
            // xsizm1 is xsiz minus one, 127. modulen counts the two mod entries, and module1 holds
            // mod[1]'s x0, rot and rbswap.
            Assert.Equal((100, 127, 2, 64, 2, 1), (vs.minrpm, vs.xsizm1, vs.modulen, vs.module1.x0, vs.module1.rot, vs.module1.rbswap));
        }

        [Fact]
        public void InitialiseShutdownUnload_RunTheDeviceAndWindowAndLogTheSteps()
        {
            using Display display = new Display(start: false);
            RuntimeVXL vx = display.Vx;
            vx.Load();

            vx.Initialise();
            Assert.True(vx.isInitialised());
            // FrameStart returns 0 while the device is initialised, and 1 after Shutdown.
            Assert.Equal(0, vx.FrameStart());
            // The folder's own LedHost.ini gives the sizes 160, 160 and 256.
            Assert.Equal(new[] { 160, 160, 256 }, vx.GetLEDSizeDimensions());

            vx.Shutdown();
            Assert.False(vx.isInitialised());
            Assert.Equal(1, vx.FrameStart());
            vx.Unload();
            Assert.False(vx.isLoaded());
            // Unload also sets the LedHost handle back to zero.
            Assert.Equal(IntPtr.Zero, vx.LedHostHandle);

            string log = File.ReadAllText("VXU_CS_BRIDGE.log");
            Assert.Contains("calling vxl_init()", log);
            Assert.Contains("Delegate lw_breath is True", log);
            Assert.Contains("vxl_uninit() called", log);
            Assert.Contains("Freed LedWin.DLL handle", log);
            Assert.Contains("VX CS shutdown successful", log);

            Assert.EndsWith("loadded successfully", vx.Load()); // freed handles load again
            Assert.EndsWith("already loaded", vx.Load()); // a second Load keeps the loaded host and window
            // Only loads that create a window log "new LedWin Made". The reload counts and the
            // "already loaded" call does not, which makes 2 lines.
            Assert.Equal(2, File.ReadAllLines("VXU_CS_BRIDGE.log").Count(line => line == "new LedWin Made"));
        }

        [Fact]
        public void Wrappers_ThrowForAMissingOrEmptyPath_AndReportExportsTheDllLacks()
        {
            using Display display = new Display(start: false);

            // A path to a file that does not exist throws, with error code 2 in the message.
            Exception missing = Assert.Throws<Exception>(() => new LedWinCS(Path.Combine(display.Folder, "none", "LedWin.dll")));
            Assert.Contains("ErrorCode: 2", missing.Message);
            LedHostCS host = new LedHostCS();
            Assert.Throws<Exception>(() => host.LoadLedHostCS(""));
            vxl_state_t vs = new vxl_state_t();
            // UnLoadLedHostCS must not throw on a host whose load failed.
            host.UnLoadLedHostCS(ref vs); // as the CLI does after a failed load
            host.Dispose();

            using LedWinCS wrong = new LedWinCS("LedHost.dll");
            // Loaded from LedHost.dll, the wrapper finds none of its 86 delegates, so every one
            // reports false.
            Assert.Equal(86, wrong.GetDelegateStatus().Count);
            Assert.DoesNotContain(true, wrong.GetDelegateStatus().Values);
            using LedWinCS right = new LedWinCS("LedWin.dll");
            Assert.DoesNotContain(false, right.GetDelegateStatus().Values);
        }

        [Fact]
        public void BridgeFlags_KeepTheirFourBits_AndLoggingOffStopsTheLog()
        {
            using Display display = new Display();
            RuntimeVXL vx = display.Vx;

            vx.SetVXUBridgeFlags(0xFF);
            // Only the low four bits are kept, so 0xFF becomes 0xF.
            Assert.Equal(0xF, vx.GetVXUBridgeFlags());
            long size = new FileInfo("VXU_CS_BRIDGE.log").Length;
            vx.LogToFile("not written");
            vx.Shutdown();
            // With these flags set, neither LogToFile nor Shutdown adds anything to the log.
            Assert.Equal(size, new FileInfo("VXU_CS_BRIDGE.log").Length);

            vx.SetVXUBridgeFlags(0);
            vx.LogToFile("written");
            // With flags 0, logging is back on and each line ends with a newline.
            Assert.EndsWith("written" + Environment.NewLine, File.ReadAllText("VXU_CS_BRIDGE.log"));
        }

        [Fact]
        public void LedWinFlags_SetClearAndRead_AndEscapeQuitsTheLoop()
        {
            using Display display = new Display();
            RuntimeVXL vx = display.Vx;

            Assert.True(vx.IsFlagSet((int)LW_FLAGS.LW_FLAG_VX_SDK_ESCQUIT)); // set by Initialise
            vx.SetFlag((int)LW_FLAGS.LW_FLAG_DEBUG, 1);
            // Setting DEBUG adds its bit to the ESCQUIT bit that is already set, giving 0b10010.
            Assert.Equal(0b10010, vx.GetFlags());
            vx.SetFlag(flag: (int)LW_FLAGS.LW_FLAG_DEBUG, value: 0);
            Assert.False(vx.IsFlagSet((int)LW_FLAGS.LW_FLAG_DEBUG));
            vx.SetFlags(1 << (int)LW_FLAGS.LW_FLAG_EXCLUSIVE_LED);
            // SetFlags replaces the whole flag word. ESCQUIT is therefore cleared and only 8 is
            // left.
            Assert.Equal(8, vx.GetFlags());

            // ESCQUIT has to be set again because SetFlags cleared it. Once it is set, the input
            // "key 1" makes FrameStart return 3.
            vx.SetFlag((int)LW_FLAGS.LW_FLAG_VX_SDK_ESCQUIT, 1);
            display.Input("key 1\n");
            Assert.Equal(3, vx.FrameStart());
        }

        [Fact]
        public void FeaturesAndVersions_ListTheCommonApiAndTheDlls()
        {
            using Display display = new Display();
            RuntimeVXL vx = display.Vx;

            HashSet<string> features = vx.GetFeatures();
            foreach (MethodInfo member in typeof(IRuntimePromise).GetMethods().Where(m => m.Name != "GetFeatures"))
                Assert.Contains(member.Name, features);
            Assert.Equal(100, vx.GetDLLVersion());
            // The SDK version joins the bridge version with the LedWin build number.
            Assert.Equal("VxU Bridge: 0.6.0 LedWin: 1", vx.GetSDKVersion());
        }

        [Fact]
        public void Transforms_WorkInTheLedCoordinateSystemOnly()
        {
            using Display display = new Display();
            point3d p = new point3d(1, 2, 3);

            // Transforming from system 0 to system 0 succeeds and leaves the point unchanged.
            Assert.True(display.Vx.Transform3DCoordinates(0, 0, ref p));
            Assert.Equal("(1,2,3)", p.ToString());
            // A target system of 5 is refused.
            Assert.False(display.Vx.Transform3DCoordinates(0, 5, ref p));
            // Axis 1 of the point is its second coordinate, 2.
            Assert.Equal(2f, display.Vx.TransformGet3DAxis(1, 0, ref p));
        }
    }
}
