/*
 * Exercises the ZALNERIX command line end to end: help text, version lookup, reading and editing
 * the hardware ini, profiles, error messages, file path lookup, culture handling, themes, loading
 * and freeing the LedHost and LedWin instances, and launching apps and media. xUnit creates a new
 * instance of the class for each test and disposes it afterwards. Each test therefore starts from
 * a freshly written runtime ini, with the runtime path variable pointing at that file's folder.
 * Most tests call _cli.Run with command-line arguments and then check the printed output or the
 * ini file left on disk.
 */
using System.Globalization;
using ALNERIX;
using ALNERIX.DTOs;
using ALNERIX.Services;
using Stubs.Registry;

namespace ZALNERIX.Tests;

// help, version, system hardware
public class StartTests : IDisposable
{
    /// <summary>
    /// Sample ini with comment lines, tab indents, trailing comments, several semicolon-separated
    /// pairs on one line, indexed mod[] keys and a final line with no semicolon. The tests below
    /// check that a rewrite keeps each of these forms.
    /// </summary>
    private const string Ini = """
        [LEDHOST]
        // Lab unit

        	// General Hardware Settings:
        disablemot=0;			//Global motor disable
        minsliceby=384;
        comtyp=2;
        	// Software Settings:
        gammapow=2.2;
        logfile=ledhost.log			//Logs activity
        	// Panel Settings:
        model=VX2;
        config=3; timerscale=1.5;
        minrpm=100; defrpm=800; maxrpm=900; stprpm=25; //RPM buttons
        mod[0].x0=0; mod[0].y0=0; mod[0].xs=64; mod[0].ys=128; mod[0].rot=0; mod[0].rbswap=0;
        mod[1].x0=64; mod[1].y0=0; mod[1].xs=64; mod[1].ys=128; mod[1].rot=2; mod[1].rbswap=1;
        addfiles=models/*.obj
        """;

    private readonly Cli _cli = new();
    private readonly string _ini;

    /// <summary>
    /// Hardware commands given no file argument read this ini, because the runtime path variable
    /// names its folder.
    /// </summary>
    public StartTests()
    {
        _ini = _cli.In("runtime", "LedHost.ini");
        File.WriteAllText(_ini, Ini);
        _cli.Set("ZALNERIX_RUNTIME_PATH", _cli.In("runtime"));
    }

    public void Dispose() => _cli.Dispose();

    [Fact]
    public void Help_ShowsBannerGlobalArgumentsAndEachCommandWithItsOptions()
    {
        // With no arguments, the full help is printed: the banner, the global arguments and every
        // command heading with its options.
        string all = _cli.Run();
        foreach (string text in new[] { "Command Line Interface -- Version: 1.0.0", "Global Arguments", "-theme", " version :", " system :", " package :", " media :", " app :", "-cleardownloads", "-processqueue" })
        {
            Assert.Contains(text, all);
        }

        // Help for a single command omits both the global arguments and the other commands.
        string system = _cli.Run("help", "system");
        Assert.Contains("-listprofiles", system);
        Assert.DoesNotContain("Global Arguments", system);
        Assert.DoesNotContain(" package :", system);
    }

    [Fact]
    public void Version_ReadsVersionsAndPathsFromTheRegistry()
    {
        // Only the runtime version is registered. The SDK therefore reports "Not
        // Detected/Registered" twice: once for its version and once for its path, because -path
        // was given.
        _cli.Set("ZALNERIX_RUNTIME_VERSION", "2.1.0");

        string output = _cli.Run("version", "runtime", "sdk", "-path");

        Assert.Contains($"ZALNERIX Runtime Version: 2.1.0 {_cli.In("runtime")}", output);
        Assert.Contains("ZALNERIX SDK Version: Not Detected/Registered Not Detected/Registered", output);
        // When no component is named, the version command reports the CLI's own version.
        Assert.Contains("Sollarex ZALNERIX CLI Version: 1.0.0", _cli.Run("version", "-path"));
    }

    [Theory]
    [InlineData("ledhost", "LedHost.dll Version: ", "vxl_init:True")]
    [InlineData("ledwin", "LedWin.dll Version: ", "lw_initwindow:True")]
    public void VersionLedHostLedWin_LoadTheStandInDllAndReportItsExports(string dll, string version, string export)
    {
        // The test output folder is passed as the DLL location. With -report, each export is
        // printed as name:True when it was found.
        string output = _cli.Run("version", dll, AppContext.BaseDirectory, "-path", "-report");
        Assert.Contains(version, output);
        Assert.Contains(export, output);
    }

    [Fact]
    public void HardwareReport_PrintsEverySettingOfTheRuntimeIniOrTheGivenFile()
    {
        // Values appear both under readable labels ("Default RPM") and under raw key names.
        // Indexed mod[] keys are printed as key=value.
        string output = _cli.Run("system", "hardware", "-report");
        Assert.Contains("Default RPM: 800", output);
        Assert.Contains("comtyp: 2", output);
        Assert.Contains("mod[1].x0=64", output);

        // A copy at another path shows that an explicit file argument is read instead of the
        // runtime ini.
        File.Copy(_ini, _cli.In("other.ini"));
        Assert.Contains("Gamma Power: 2.2", _cli.Run("system", "hardware", "-report", _cli.In("other.ini")));
    }

    [Theory]
    [InlineData("defRpm=900", "defRpm=")]
    [InlineData("{DEFRPM=900}", "{defrpm}")]
    public void HardwareSetAndGet_ChangeOneSettingAndKeepTheOthers(string set, string get)
    {
        // Both forms update the lowercase key: a mixed-case key=value, or an uppercase pair in
        // braces. -get likewise accepts "key=" or "{key}".
        Assert.Contains("Updated defrpm to 900", _cli.Run("system", "hardware", "-set", set));

        // Keys that share a line with defrpm, keys on other lines, indexed keys and a line with no
        // semicolon must all survive the rewrite.
        string ini = File.ReadAllText(_ini);
        foreach (string kept in new[] { "defrpm=900", "comtyp=2", "timerscale=1.5", "config=3", "stprpm=25", "mod[1].rot=2", "gammapow=2.2", "addfiles=models/*.obj" })
        {
            Assert.Contains(kept, ini);
        }
        Assert.Contains("defrpm : 900", _cli.Run("system", "hardware", "-get", get));
    }

    [Fact]
    public void HardwareSetAndGet_MinSliceBy()
    {
        _cli.Run("system", "hardware", "-set", "minsliceby=288");

        Assert.Contains("minsliceby : 288", _cli.Run("system", "hardware", "-get", "minsliceby="));
    }

    [Fact]
    public void Profiles_AreExportedListedAndApplied()
    {
        // The current ini is exported into the profiles folder. defrpm is then changed in the copy
        // so that applying the profile can be detected.
        _cli.Run("system", "hardware", "-exportprofile", _cli.In("runtime", "profiles", "Fast.ini"));
        File.WriteAllText(_cli.In("runtime", "profiles", "Fast.ini"), File.ReadAllText(_cli.In("runtime", "profiles", "Fast.ini")).Replace("defrpm=800", "defrpm=600"));

        // The listing shows each profile's file name followed by its description comment line.
        Assert.Contains("Fast.ini : // Lab unit", _cli.Run("system", "hardware", "-listprofiles"));
        // The profile is named in brackets without its extension. Applying it brings defrpm=600
        // into the runtime ini and keeps the other settings.
        _cli.Run("system", "hardware", "-setprofile", "[Fast]");

        Assert.Contains("defrpm=600", File.ReadAllText(_ini));
        Assert.Contains("comtyp=2", File.ReadAllText(_ini));
    }

    [Theory]
    [InlineData("nope", "Unknown command: nope")]
    [InlineData("system nope", "Missing or invalid subcommand for 'system'")]
    [InlineData("package", "Missing or invalid subcommand for 'package'")]
    [InlineData("system hardware -set defrpm", "Nothing to set: use -set PROPERTY=VALUE")]
    [InlineData("system hardware -report /nowhere/ledhost.ini", "LedHost.ini file not found at /nowhere/ledhost.ini")]
    [InlineData("system hardware -get {defrpm} {defrpm}", "Error adding defrpm to getsetValues")]
    [InlineData("system hardware -set defrpm=fast", "Not a valid int for defrpm: fast")]
    public void Mistakes_GetAClearMessage(string args, string message)
    {
        // Each case is split on spaces into one argument list. For example, asking for {defrpm}
        // twice fails when the second copy is added to the get list.
        Assert.Contains(message, _cli.Run(args.Split(' ')));
    }

    [Fact]
    public void FindPathFromZALNERIXFile_LooksInTheCurrentFolderThenTheRegistryRuntimePath()
    {
        // PathsService is built directly from the file registry service and default settings, not
        // through the CLI.
        var paths = new PathsService(new CliFileRegistryService(), new AppSettings());
        string current = Directory.GetCurrentDirectory();
        Directory.CreateDirectory(_cli.In("cwd"));
        Directory.SetCurrentDirectory(_cli.In("cwd"));
        try
        {
            // No file exists yet in the current folder or the runtime folder, so the result is an
            // empty string. Next the runtime copy is found, and once the current folder holds one
            // too, that copy wins.
            Assert.Equal("", paths.FindPathFromZALNERIXFile("LedHost.dll", true));

            File.WriteAllText(_cli.In("runtime", "LedHost.dll"), "");
            Assert.Equal(_cli.In("runtime", "LedHost.dll"), paths.FindPathFromZALNERIXFile("LedHost.dll", true));

            File.WriteAllText(_cli.In("cwd", "LedHost.dll"), "");
            Assert.Equal(_cli.In("cwd", "LedHost.dll"), paths.FindPathFromZALNERIXFile("LedHost.dll", true));
        }
        finally
        {
            // The current directory is process-wide, so it is restored even if an assertion fails.
            Directory.SetCurrentDirectory(current);
        }
    }

    [Fact]
    public void HardwareSet_KeepsDecimalsAndMinusSignsAsTheIniWritesThemUnderAnyCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("sv-SE"); // comma decimals, U+2212 minus
        try
        {
            // The value is echoed with a period even though the current culture uses a comma.
            Assert.Contains("Updated timerscale to 1.25", _cli.Run("system", "hardware", "-set", "timerscale=1.25"));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        string ini = File.ReadAllText(_ini);
        foreach (string kept in new[] { "timerscale=1.25", "gammapow=2.2", "offaxdist=-9.5", "ft_presc=-1" })
        {
            Assert.Contains(kept, ini);
        }
    }

    [Theory]
    [InlineData("light")]
    [InlineData("highcontrast")]
    public void Theme_EveryTextShowsOnTheThemesBackground(string theme)
    {
        // The -theme global argument leaves its choice in the static Theme after the run, so
        // colours are read afterwards. The finally block resets it so later tests see the default.
        _cli.Run("-theme", theme, "version");
        try
        {
            foreach (string text in new[] { "heading", "sub", "main", "mark", "warning", "error" })
            {
                // Every text role must differ from the theme's background colour, or that text
                // would be invisible.
                Assert.NotEqual(Theme.GetBackgroundColor(), Theme.GetColor(text));
            }
        }
        finally
        {
            Theme.SetTheme("");
        }
    }

    [Fact]
    public void LedHostAndLedWin_FreeInstanceBeforeCreateAndAgainAtDisposeIsSafe()
    {
        var paths = new PathsService(new CliFileRegistryService(), new AppSettings());
        using var ledHost = new LedHostService(paths);
        using var ledWin = new LedWinService(paths);
        // Freeing before anything is created must not throw. The using declarations also free each
        // instance once more at the end of the test.
        ledHost.FreeInstance();
        ledWin.FreeInstance();

        ledHost.CreateInstance(new Sollarex.vxl_state_t(), AppContext.BaseDirectory);
        ledWin.CreateInstance(AppContext.BaseDirectory);
        ledHost.FreeInstance();
        ledWin.FreeInstance();
        // After freeing, GetVersion reports that the library is not loaded rather than failing.
        Assert.Equal("LedHost not loaded", ledHost.GetVersion());
        Assert.Equal("LedWin not loaded", ledWin.GetVersion());
    }

    // the launch service as Main joins it, on apps and media installed by the CLI
    private ProcessLaunchService Launcher(out VAppService apps, out VMediaService media)
    {
        _cli.Library();
        return _cli.Services(out apps, out media);
    }

    [Fact]
    public void LaunchWithoutShell_AChildWritingMuchToStandardErrorFinishesAndBothOutputsAreKept()
    {
        var launcher = Launcher(out var apps, out _);
        // The script writes 200000 bytes to standard error before any standard output. If the two
        // pipes are not both drained, the child blocks once a pipe buffer fills, and the 30-second
        // wait catches that.
        _cli.Run("package", "install", _cli.Package("loud.zip", """{ "Name": "Loud", "PackageId": "loud", "Version": "1.0", "Type": "application", "ExecutableFile": "run.sh" }""",
            ("run.sh", "#!/bin/sh\nhead -c 200000 /dev/zero | tr '\\0' e >&2\necho out\n")));

        var launch = Task.Run(() => launcher.LaunchApp(apps.FindFirstInstalledApp(Cli.Query<VApp>("loud"))!, useShell: false));

        Assert.True(launch.Wait(TimeSpan.FromSeconds(30)), "the launch hangs");
        // The result holds standard output first, then "\r\nError: " followed by standard error.
        // It ends with at least 1000 e characters from standard error.
        Assert.StartsWith("out\n\r\nError: eee", launch.Result);
        Assert.EndsWith(new string('e', 1000), launch.Result);
    }

    [Fact]
    public void LaunchMedia_WithoutArgumentsGivesTheViewerTheMediaPathAsOneArgument()
    {
        var launcher = Launcher(out _, out var media);
        // The script writes each argument it receives on its own line into ran.txt, next to
        // itself.
        _cli.Run("package", "install", _cli.Package("modelview.zip", """{ "Name": "ModelView", "PackageId": "modelview", "Version": "1.0", "Type": "application", "ExecutableFile": "run.sh" }""",
            ("run.sh", "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$(dirname \"$0\")/ran.txt\"\n")));
        _cli.Run("package", "install", _cli.Media("cube.vpk"));

        launcher.LaunchMedia(media.FindFirstInstalledMedia(Cli.Query<VMedia>("cube"))!);

        // ran.txt in the modelview folder shows the viewer ran. The media folder arrives inside a
        // single -modelspath argument, which follows -batchmode.
        Assert.Equal($"-batchmode\n-modelspath={_cli.In("media", "cube")}\n", File.ReadAllText(_cli.In("apps", "modelview", "ran.txt")));
    }
}
