using System.Diagnostics;
using System.Formats.Tar;
using System.IO.Compression;
using ALNERIX;
using ALNERIX.DTOs;
using ALNERIX.Services;
using Stubs.Registry;
using ZALNERIX_COMMON.Services;

// SOLLAREX_REGISTRY and the console are process-wide: the CLI's tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZALNERIX.Tests;

/// <summary>
/// Runs the CLI as its Main joins it, on a temp folder with its own registry file.
/// </summary>
public sealed class Cli : IDisposable
{
    public const string Key = @"HKEY_CURRENT_USER\Software\Sollarex\ZALNERIX";
    public readonly string Root = Directory.CreateTempSubdirectory("zalnerix ").FullName; // a space in every path

    public Cli()
    {
        // Points FileRegistry at a JSON file in this test's folder, so no two tests share
        // settings.
        Environment.SetEnvironmentVariable("SOLLAREX_REGISTRY", Path.Combine(Root, "registry.json"));
        Directory.CreateDirectory(In("runtime"));
    }

    public string In(params string[] parts) => Path.Combine([Root, .. parts]);

    public void Set(string name, string value) => FileRegistry.SetValue(Key, name, value);

    public string Run(params string[] args) => RunWithInput("", args);

    public string RunWithInput(string input, params string[] args)
    {
        // The console and exit code are process-wide, so both are put back even when Main throws.
        var (output, stdout, stdin) = (new StringWriter(), Console.Out, Console.In);
        Console.SetOut(output);
        Console.SetIn(new StringReader(input));
        try
        {
            Program.Main(args);
        }
        finally
        {
            Console.SetOut(stdout);
            Console.SetIn(stdin);
            // Main may set a failing exit code, and if left set it would become the exit code of
            // the test run.
            Environment.ExitCode = 0;
        }
        return output.ToString();
    }

    // the CLI in a process of its own, as a user starts it: what it and the programs it starts print
    public string RunProcess(params string[] args)
    {
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, ArgumentList = { Path.Combine(AppContext.BaseDirectory, "ZALNERIX.dll") } };
        args.ToList().ForEach(start.ArgumentList.Add);
        using var process = Process.Start(start)!;
        // The output is read before waiting, so a full pipe cannot stall the child.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    // runtime, packages, shortcuts, media and applications folders set up the way a user does it
    public void Library()
    {
        Set("ZALNERIX_RUNTIME_PATH", In("runtime"));
        Set("ZALNERIX_APPLICATIONS_PATH", In("apps"));
        Run("package", "path", "-set", In("packages"), "-createdirs");
        Run("package", "path", "-setshortcuts", In("shortcuts"));
        Run("media", "path", "-set", In("media"), "-createdirs");
    }

    // the app, media and launch services as Main joins them, on this registry
    public ProcessLaunchService Services(out VAppService apps, out VMediaService media)
    {
        var paths = new PathsService(new CliFileRegistryService(), new AppSettings());
        var (files, details) = (new FileService(), new PackageDetailsService());
        var packages = new PackageService(paths, files, details, new AppSettings());
        apps = new VAppService(paths, details, packages, files);
        media = new VMediaService(paths, details, packages, files);
        return new ProcessLaunchService(apps, paths, new HardwareSettingsService());
    }

    // a search on PackageId alone (a * matches any text)
    public static T Query<T>(string packageId) where T : VPackageCore, new()
    {
        var query = new T();
        // Clears every field, so only PackageId narrows the search and null fields match anything.
        query.ResetProperties();
        query.PackageId = packageId;
        return query;
    }

    // a package made the way the README says: vpk-info.json and files, as .zip, .tar.gz or .vpk (gzip of a tar)
    public string Package(string file, string metadata, params (string Name, string Content)[] files)
    {
        string source = Directory.CreateDirectory(In("source", file)).FullName;
        File.WriteAllText(Path.Combine(source, "vpk-info.json"), metadata);
        foreach (var (name, content) in files)
        {
            File.WriteAllText(Path.Combine(source, name), content);
            // 0b111_101_101 is 0755, rwxr-xr-x, which makes run.sh executable.
            File.SetUnixFileMode(Path.Combine(source, name), (UnixFileMode)0b111_101_101);
        }
        string path = In(file);
        if (file.EndsWith(".zip"))
        {
            ZipFile.CreateFromDirectory(source, path);
        }
        else
        {
            // GNU format, as tar writes it (SharpCompress, which installs packages, reads no PAX headers)
            using var tar = new TarWriter(new GZipStream(File.Create(path), CompressionLevel.Fastest), TarEntryFormat.Gnu);
            foreach (string sourceFile in Directory.GetFiles(source))
            {
                // Entries take the bare file name, so vpk-info.json sits at the archive root.
                tar.WriteEntry(sourceFile, Path.GetFileName(sourceFile));
            }
        }
        return path;
    }

    // an app whose program writes the arguments it got to ran.txt beside it
    public string App(string file, string packageId, string version, string extra = "") => Package(file,
        $$"""{ "Name": "{{packageId}} app", "PackageId": "{{packageId}}", "Version": "{{version}}", "Type": "application", "ExecutableFile": "run.sh"{{extra}} }""",
        ("run.sh", "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/ran.txt\"\n"));

    /// <summary>
    /// WriteFile takes file|content, and when run, {fullpath} becomes the media install folder.
    /// </summary>
    public string Media(string file, string viewer = "modelview") => Package(file,
        $$"""{ "Name": "Cube", "PackageId": "cube", "Version": "1.0", "Type": "media", "DefaultViewer": "{{viewer}}", "MediaFileTypes": [".obj"], "LaunchParams": [ { "WriteFile": "view.cfg|models={fullpath}" } ] }""",
        ("cube.obj", "v 0 0 0\n"));

    public void Dispose()
    {
        // The variable is cleared first, so a later test never reads this folder's registry.
        Environment.SetEnvironmentVariable("SOLLAREX_REGISTRY", null);
        Directory.Delete(Root, true);
    }
}
