/*
 * Drives the ZALNERIX command line through the Cli helper. Each test gets a fresh temp root and
 * registry file, and the constructor runs Library so the runtime, apps, packages, shortcuts and
 * media paths are set and the packages and media folders created. Packages are built with Cli.App
 * or Cli.Media and moved into the queued or archive folder when a test needs them there. The test
 * then runs CLI commands and checks the files and printed text that result. A few tests call
 * PackageService, VAppService or PackageDetailsService directly, to read a return value the CLI
 * would only print.
 */
using ALNERIX;
using ALNERIX.DTOs;
using ALNERIX.PackageEnums;
using ALNERIX.Services;
using Stubs.Registry;

namespace ZALNERIX.Tests;

// packages, media, apps, removelib
public class PackageTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test has its own root and registry, and
    /// Dispose deletes them afterwards.
    /// </summary>
    private readonly Cli _cli = new();

    public PackageTests() => _cli.Library();

    public void Dispose() => _cli.Dispose();

    /// <summary>
    /// Queued puts a built package into the queue folder, where -processqueue and lookups by name
    /// find it.
    /// </summary>
    private string Queued(string package) => Move(package, "queued");

    private string Move(string package, string folder)
    {
        // The file keeps its name, so a later lookup by file name still works. The target folder
        // already exists because Library ran with -createdirs.
        string path = _cli.In("packages", folder, Path.GetFileName(package));
        File.Move(package, path);
        return path;
    }

    [Fact]
    public void PackagePath_StoresThePathsAndCreatesTheFolders()
    {
        foreach (string folder in new[] { "archive", "queued", "cache", "download/inprogress", "download/incomplete", "media/MyMedia" })
        {
            // The media folders sit under the media path rather than under packages, which is why
            // the first part is empty for them.
            Assert.True(Directory.Exists(_cli.In(folder.StartsWith("media") ? "" : "packages", folder)), folder);
        }
        // Paths are printed with a trailing slash.
        Assert.Contains($"ZALNERIX Shortcut Path: {_cli.In("shortcuts")}/", _cli.Run("package", "path", "-shortcuts"));
        Assert.Contains($"ZALNERIX media install path: {_cli.In("media")}/", _cli.Run("media", "path"));
    }

    [Fact]
    public void PackageList_ShowsThePackagesOfEachFolderWithTheirTypes()
    {
        Queued(_cli.App("hello.vpk", "hello", "1.0"));
        Move(_cli.Media("cube.zip"), "archive");

        string all = _cli.Run("package", "list");
        // Each line gives the file name, two spaces, then the package type.
        Assert.Contains("hello.vpk  PACKAGE_APP", all);
        Assert.Contains("cube.zip  PACKAGE_MEDIA", all);
        // -media lists only media packages.
        Assert.DoesNotContain("hello.vpk", _cli.Run("package", "list", "-media"));
        // A single -queue leaves out the archived cube.zip. With -queue given twice, the queued
        // app is listed.
        Assert.DoesNotContain("cube.zip", _cli.Run("package", "list", "-queue"));
        Assert.Contains("hello.vpk  PACKAGE_APP", _cli.Run("package", "list", "-queue", "-queue"));
    }

    [Fact]
    public void PackageInfo_ShowsWhatThePackageHoldsAndSays()
    {
        Queued(_cli.App("hello.tar.gz", "hello", "1.0"));

        Assert.Contains("PackageId : hello", _cli.Run("package", "info", "hello.tar.gz"));
        // A pattern with * finds the queued package by its PackageId.
        string output = _cli.Run("package", "info", "*ell*", "-type", "-content", "-detail");
        Assert.Contains("Package Type : application", output);
        // 48 is the byte length of run.sh as App writes it.
        Assert.Contains("run.sh  : 48", output);
        Assert.Contains("ExecutableFile : run.sh", output);
    }

    [Fact]
    public void PackageInstall_InstallsAppsAndMediaMovesThePackageAndMakesTheShortcut()
    {
        // The InstallArgs ask for a ZALNERIX shortcut with launch parameter 1, and for a
        // settings.ini in which {fullpath} becomes the install folder.
        string app = _cli.App("hello.vpk", "hello", "1.0", """, "InstallArgs": "[shortcut=zalnerix,1][writefile=settings.ini|home={fullpath}]" """);
        Queued(_cli.Media("cube.tar.gz"));

        _cli.Run("package", "install", app);
        // -processqueue installs whatever is queued, here the media package.
        _cli.Run("package", "install", "-processqueue");

        Assert.True(File.Exists(_cli.In("apps", "hello", "run.sh")));
        Assert.Equal($"home={_cli.In("apps", "hello")}", File.ReadAllText(_cli.In("apps", "hello", "settings.ini")));
        // The shortcut runs the app with the launch parameter taken from InstallArgs.
        Assert.Contains("app run hello 1", File.ReadAllText(_cli.In("shortcuts", "hello app.lnk")));
        Assert.True(File.Exists(_cli.In("media", "cube", "cube.obj")));
        Assert.True(File.Exists(_cli.In("packages", "archive", "hello.vpk")));
        Assert.True(File.Exists(_cli.In("packages", "archive", "cube.tar.gz")));
        // Installed packages move from the queue to the archive, which leaves the queue empty.
        Assert.Empty(Directory.GetFiles(_cli.In("packages", "queued")));
    }

    [Theory]
    [InlineData("hello-1.0.vpk")]
    [InlineData("hello")]
    public void PackageInstall_FindsAQueuedPackageByItsFileNameOrPackageId(string name)
    {
        // The file name differs from the PackageId, so each InlineData case tests a different kind
        // of lookup.
        Queued(_cli.App("hello-1.0.vpk", "hello", "1.0"));

        _cli.Run("package", "install", name);

        Assert.True(File.Exists(_cli.In("apps", "hello", "run.sh")));
    }

    [Fact]
    public void PackageInstall_ANewerVersionReplacesTheOlderOneAndAnOlderGoesToCache()
    {
        _cli.Run("package", "install", _cli.App("hello-1.2.vpk", "hello", "1.2"));
        _cli.Run("package", "install", _cli.App("hello-1.10.vpk", "hello", "1.10"));
        // Versions compare part by part as numbers. 1.10 is newer than 1.2, so it replaces it,
        // even though "1.10" sorts lower as text.
        Assert.Contains("\"1.10\"", File.ReadAllText(_cli.In("apps", "hello", "vpk-info.json")));

        _cli.Run("package", "install", _cli.App("hello-1.9.vpk", "hello", "1.9"));
        Assert.Contains("\"1.10\"", File.ReadAllText(_cli.In("apps", "hello", "vpk-info.json")));
        // 1.9 is older than the installed 1.10, so the installed app stays and the package goes to
        // the cache folder.
        Assert.True(File.Exists(_cli.In("packages", "cache", "hello-1.9.vpk")));
    }

    [Fact]
    public void PackageInstall_TestChangesNothing()
    {
        string app = Queued(_cli.App("hello.vpk", "hello", "1.0"));

        Assert.Contains("Test: hello app 1.0 is a valid application package", _cli.Run("package", "install", "*hello*", "-test"));
        Assert.True(File.Exists(app));
        // No install took place, so not even the apps folder was created.
        Assert.False(Directory.Exists(_cli.In("apps")));
    }

    [Fact]
    public void ProcessQueue_SaysWhichQueuedPackagesWereNotInstalled()
    {
        Queued(_cli.App("hello.vpk", "hello", "1.0"));
        // A queued file that is not gzip fails to install without stopping the other packages.
        File.WriteAllText(_cli.In("packages", "queued", "corrupt.vpk"), "not a gzip");
        var packages = new PackageService(new PathsService(new CliFileRegistryService(), new AppSettings()), new FileService(), new PackageDetailsService(), new AppSettings());

        // The service returns the paths of the packages it could not install, prefixed with "Not
        // installed: ".
        Assert.Equal("Not installed: " + _cli.In("packages", "queued", "corrupt.vpk"), packages.InstallAllQueuedPackages(false));
        Assert.True(File.Exists(_cli.In("apps", "hello", "run.sh")));
    }

    [Fact]
    public void Media_ListInfoAndRemove()
    {
        _cli.Run("package", "install", _cli.Media("cube.vpk"));

        // media list shows Name:Version and the install folder.
        Assert.Contains($"Cube:1.0 Media Path : {_cli.In("media", "cube")}", _cli.Run("media", "list"));
        Assert.Contains("DefaultViewer : modelview", _cli.Run("media", "list", "-info"));
        // 8 is the byte length of cube.obj.
        Assert.Contains("cube.obj: 8", _cli.Run("media", "info", "*ub*", "-content"));

        _cli.Run("media", "remove", "cube");
        Assert.False(Directory.Exists(_cli.In("media", "cube")));
        // Removing the media removes its folder, and no Cube shortcut is left behind.
        Assert.False(File.Exists(_cli.In("shortcuts", "Cube.lnk")));
    }

    [Theory]
    [InlineData("modelview")]
    [InlineData("voxatron")]
    public void MediaRun_LaunchesTheViewerAppWithTheMediaPath(string viewer)
    {
        _cli.Run("package", "install", _cli.App(viewer + ".zip", viewer, "1.0"));
        _cli.Run("package", "install", _cli.Media("cube.vpk", viewer));

        _cli.Run("media", "run", "cube", "0");

        // The viewer app receives -batchmode and -modelspath pointing at the media folder. run.sh
        // echoes these into ran.txt with a trailing newline.
        Assert.Equal($"-batchmode -modelspath={_cli.In("media", "cube")}\n", File.ReadAllText(_cli.In("apps", viewer, "ran.txt")));
        // The media's LaunchParams WriteFile writes view.cfg into the media folder, with
        // {fullpath} replaced by that folder.
        Assert.Equal($"models={_cli.In("media", "cube")}", File.ReadAllText(_cli.In("media", "cube", "view.cfg")));
    }

    [Fact]
    public void MediaRun_LedHostAddsTheMediaFolderToLedHostIniOnceAndStartsLedHostWhichPrintsIt()
    {
        _cli.Set("ZALNERIX_UTILITIES_PATH", _cli.In("utilities"));
        Directory.CreateDirectory(_cli.In("utilities"));
        // The CLI finds LedHost.exe through ZALNERIX_UTILITIES_PATH and starts it from there.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "LedHost.exe"), _cli.In("utilities", "LedHost.exe"));
        File.WriteAllText(_cli.In("runtime", "LedHost.ini"), "[LEDHOST]\n// Lab unit\n");
        _cli.Run("package", "install", _cli.Media("cube.vpk", "ledhost"));

        // The command runs twice, each time in a separate process as a user would run it. This
        // lets the second run show that the media folder is not added again.
        _cli.RunProcess("media", "run", "cube");
        string output = _cli.RunProcess("media", "run", "cube");

        Assert.Contains($"LedHost stand-in started in {_cli.In("utilities")}", output);
        // The media folder is added as an addfiles= line with a *.* pattern, and after two runs it
        // appears only once.
        Assert.Single(output.Split('\n'), line => line == $"addfiles={_cli.In("media", "cube", "*.*")}");
    }

    [Fact]
    public void AppRun_LaunchesTheAppWithItsLaunchParameters()
    {
        _cli.Run("package", "install", _cli.App("hello.vpk", "hello", "1.0", """, "LaunchParams": [ { "Arguments": "--demo" }, { "Arguments": "--fast" } ]"""));

        // The argument 1 picks LaunchParams entry 1, so the app gets --fast rather than --demo.
        _cli.Run("app", "run", "hello", "1");

        Assert.Equal("--fast\n", File.ReadAllText(_cli.In("apps", "hello", "ran.txt")));
    }

    [Fact]
    public void RemoveLib_RemovesWhatEachOptionNamesAndTestRemovesNothing()
    {
        _cli.Run("package", "install", _cli.App("hello.vpk", "hello", "1.0"));
        _cli.Run("package", "install", _cli.Media("cube.vpk"));
        Directory.CreateDirectory(_cli.In("runtime", "profiles"));
        File.WriteAllText(_cli.In("runtime", "profiles", "Fast.ini"), "[LEDHOST]\n");
        // Every removelib option at once.
        string[] all = { "system", "removelib", "-apps", "-media", "-packages", "-profiles", "-shortcuts", "-clearCache", "-clearDownloads" };

        // With -test and -force, nothing is removed: the 10 files made so far remain. The count
        // skips the source folder that Package uses to build packages.
        _cli.Run([.. all, "-test", "-force"]);
        Assert.Equal(10, Directory.GetFiles(_cli.Root, "*", SearchOption.AllDirectories).Count(f => !f.Contains("source")));

        // Without -force, the CLI asks for CONFIRM. Any other answer cancels and leaves the apps
        // in place.
        Assert.Contains("Please type CONFIRM", _cli.RunWithInput("no\n", all));
        Assert.True(Directory.Exists(_cli.In("apps", "hello")));

        _cli.RunWithInput("CONFIRM\n", all);
        // Once confirmed, all the options together leave only the registry file under the root.
        Assert.Equal(new[] { "registry.json" }, Directory.GetFiles(_cli.Root, "*", SearchOption.AllDirectories).Where(f => !f.Contains("source")).Select(Path.GetFileName));
    }

    [Fact]
    public void RemoveLib_GoesOnWhenAFolderIsMissing()
    {
        Queued(_cli.App("hello.vpk", "hello", "1.0"));
        // The shortcuts and media folders are deleted first, so removelib meets folders that are
        // already gone.
        Directory.Delete(_cli.In("shortcuts"));
        Directory.Delete(_cli.In("media"), true);

        string output = _cli.Run("system", "removelib", "-apps", "-media", "-shortcuts", "-packages", "-profiles", "-force");

        Assert.DoesNotContain("Error", output);
        // The packages folders are still removed.
        Assert.False(Directory.Exists(_cli.In("packages", "queued")));
    }

    [Fact]
    public void MoveFile_ThatFailsKeepsTheFileItWouldReplace()
    {
        File.WriteAllText(_cli.In("packages", "archive", "hello.vpk"), "archived");

        // Moving a file that does not exist, with the last argument true, returns a text starting
        // with Error. The archived file of the same name is left unchanged.
        Assert.StartsWith("Error", new FileService().MoveFile(_cli.In("hello.vpk"), _cli.In("packages", "archive"), null, true));
        Assert.Equal("archived", File.ReadAllText(_cli.In("packages", "archive", "hello.vpk")));
    }

    [Fact]
    public void PackageInstall_ThatCannotExtractStopsThereAndKeepsThePackage()
    {
        // Package writes hello.tgz as a gzip tar, just as it does .tar.gz, yet install refuses it
        // by its ending. The shortcut request shows whether the install stopped before making the
        // shortcut.
        string package = _cli.App("hello.tgz", "hello", "1.0", """, "InstallArgs": "[shortcut=zalnerix,0]" """);

        Assert.Contains("Install Error: Unsupported file format", _cli.Run("package", "install", package));
        Assert.True(File.Exists(package));
        Assert.False(File.Exists(_cli.In("shortcuts", "hello app.lnk")));
    }

    [Fact]
    public void AppFilter_WithAWildcardPackageIdStillChecksTheOtherFields()
    {
        _cli.Run("package", "install", _cli.App("hello.vpk", "hello", "1.0"));
        _cli.Services(out VAppService apps, out _);
        VApp Filter(string? version, string? executable)
        {
            // The PackageId *ell* matches hello by wildcard, so only Version and ExecutableFile
            // decide the result.
            var filter = Cli.Query<VApp>("*ell*");
            (filter.Version, filter.ExecutableFile) = (version, executable);
            return filter;
        }

        Assert.NotNull(apps.FindFirstInstalledApp(Filter("1.0", "run.sh")));
        // A null field is not checked, so a wrong Version alone is enough to fail the match, and
        // the next line shows the same for a wrong ExecutableFile.
        Assert.Null(apps.FindFirstInstalledApp(Filter("2.0", null)));
        Assert.Null(apps.FindFirstInstalledApp(Filter(null, "other.sh")));
    }

    [Fact]
    public void PackageInstall_WritesNoFileOutsideTheInstallFolder()
    {
        // The first writefile uses ../ to aim outside the install folder; the second uses
        // {fullpath}.
        _cli.Run("package", "install", _cli.App("hello.vpk", "hello", "1.0", """, "InstallArgs": "[writefile=../hello.ini|x][writefile={fullpath}/hello.ini|y]" """));

        // A hello.ini escaping with ../ would land in apps, beside the hello folder.
        Assert.False(File.Exists(_cli.In("apps", "hello.ini")));
        Assert.Equal("y", File.ReadAllText(_cli.In("apps", "hello", "hello.ini")));
    }

    [Theory]
    [InlineData("package install {0}/missing.vpk", "No package name provided or found")]
    [InlineData("package install *missing*", "Package *missing* not found")]
    [InlineData("package install {0}/corrupt.vpk", "Not a valid package")]
    [InlineData("package info {0}/corrupt.vpk", "No a valid package vpk-info.json found")]
    [InlineData("app run nothing", "No application found with package id: nothing")]
    public void Mistakes_GetAClearMessage(string args, string message)
    {
        // The apps folder must exist so that "app run" reaches the PackageId lookup and prints its
        // own message.
        Directory.CreateDirectory(_cli.In("apps"));
        File.WriteAllText(_cli.In("corrupt.vpk"), "not a gzip");
        // The text is split on spaces before string.Format puts the root in place of {0}. Because
        // of that order, the space in the root path stays inside one argument.
        string output = _cli.Run(args.Split(' ').Select(arg => string.Format(arg, _cli.Root)).ToArray());
        Assert.Contains(message, output);
        // The generic "Package not found" message must not appear alongside or in place of the
        // specific one.
        Assert.DoesNotContain("Package not found", output);
    }

    [Theory]
    [InlineData("ZALNERIX_MEDIA_PATH", "media list", "ZALNERIX media path not found")]
    [InlineData("ZALNERIX_PACKAGES_PATH", "package list", "ZALNERIX packages root path not found")]
    [InlineData("ZALNERIX_APPLICATIONS_PATH", "app run hello", "ZALNERIX_APPLICATIONS_PATH is not found")]
    public void PathNotSet_GetsAClearMessage(string value, string args, string message)
    {
        // Renaming the value inside the registry JSON text to UNSET means the CLI no longer finds
        // it.
        File.WriteAllText(_cli.In("registry.json"), File.ReadAllText(_cli.In("registry.json")).Replace(value, "UNSET"));
        Assert.Contains(message, _cli.Run(args.Split(' ')));
    }

    [Theory]
    [InlineData("[shortcut=exe,2]", VPACK_INSTALL_ARGS_SHORTCUTS_VALUES.VPACK_INSTALLERARGS_SHORTCUTS_EXE, 2)]
    [InlineData("[writefile=a.txt|x][shortcut=zalnerix]", VPACK_INSTALL_ARGS_SHORTCUTS_VALUES.VPACK_INSTALLERARGS_SHORTCUTS_ZALNERIX, 0)]
    [InlineData("[shortcut=desktop,1]", VPACK_INSTALL_ARGS_SHORTCUTS_VALUES.VPACK_INSTALLERARGS_SHORTCUTS_NULL, 1)]
    [InlineData("", VPACK_INSTALL_ARGS_SHORTCUTS_VALUES.VPACK_INSTALLERARGS_SHORTCUTS_NULL, 0)]
    [InlineData("[shortcut]", VPACK_INSTALL_ARGS_SHORTCUTS_VALUES.VPACK_INSTALLERARGS_SHORTCUTS_NULL, 0)]
    public void InstallArgs_GiveTheShortcutTypeAndLaunchParameter(string installArgs, VPACK_INSTALL_ARGS_SHORTCUTS_VALUES type, int launchParam)
    {
        // Only AppSettings is passed; the parse runs without the other three services.
        var packages = new PackageService(null!, null!, null!, new AppSettings());

        PackageInstallArgs parsed = packages.InstallArgsStrToObj(installArgs, _cli.Root);

        // shortcut=desktop yields NULL as the type while its 1 is still read. A writefile ahead of
        // the shortcut does not disturb parsing, and a missing number gives 0.
        Assert.Equal(type, parsed.ShortCutType);
        Assert.Equal(launchParam, parsed.LaunchParam);
    }

    [Theory]
    [InlineData("*ell*", true)]
    [InlineData("hello", true)]
    [InlineData("hell", false)]
    [InlineData(null, true)]
    public void PackageFilter_MatchesPackageIdExactlyOrByWildcard(string? packageId, bool matches)
    {
        var filter = new VPackage();
        filter.ResetProperties();
        // ResetProperties runs first so that no other field narrows the match. A null PackageId
        // matches any package.
        filter.PackageId = packageId;

        // "hell" has no * and is not equal to "hello", so partial text does not match.
        Assert.Equal(matches, new PackageService(null!, null!, null!, new AppSettings()).MatchesVPackageCoreFilter(new VApp { Name = "Hello", PackageId = "hello" }, filter));
    }

    [Fact]
    public void Metadata_IsReadWithKeysInAnyCaseAndEnumsByTheirText()
    {
        Directory.CreateDirectory(_cli.In("viewer"));
        // The keys are in lower case, the type is written as the text "Application", and the
        // platforms include an unknown value, "nothing".
        File.WriteAllText(_cli.In("viewer", "vpk-info.json"), """
            { "id": "{0D8C3DAB-D0D8-47F4-B2C9-C201AD16C8FA}", "name": "View", "Type": "Application", "TargetPlatforms": ["VX2", "VX2XL", "nothing"],
              "ValidControls": ["keyboard", "spacemouse"], "Tags": ["3d"], "LaunchParams": [ { "Arguments": "-a", "WriteFile": "x|y" } ] }
            """);

        VApp app = new PackageDetailsService().CreateVAppFromPath(_cli.In("viewer"));

        Assert.Equal(new Guid("0D8C3DAB-D0D8-47F4-B2C9-C201AD16C8FA"), app.Id);
        Assert.Equal("View", app.Name);
        Assert.Equal(ZALNERIX_PACKAGE_TYPE.PACKAGE_APP, app.Type);
        // The unknown "nothing" is dropped from the list.
        Assert.Equal(new[] { VPACK_META_TARGET_PLATFORMS.VPACK_META_TARGET_VX2, VPACK_META_TARGET_PLATFORMS.VPACK_META_TARGET_VX2XL }, app.TargetPlatforms);
        // "spacemouse" maps to the SPACENAV value.
        Assert.Equal(new[] { VPACK_META_CONTROL_TYPES.VPACK_META_CONTROL_KEYBOARD, VPACK_META_CONTROL_TYPES.VPACK_META_CONTROL_SPACENAV }, app.ValidControls);
        Assert.Equal(("-a", "x|y"), (app.LaunchParams![0].Arguments, app.LaunchParams[0].WriteFile));
        // Path is set to the folder the metadata was read from.
        Assert.Equal(_cli.In("viewer"), app.Path);
    }
}
