/*
 * Entry point of the CLI. It wires up the services by hand, picking the registry backend by
 * operating system, and registers the five top-level commands by name. It then removes the global
 * -theme option from the arguments and either shows help or runs the command. Any exception that
 * escapes is printed as a single error line and sets the exit code to 1.
 */
using ALNERIX.Commands;
using ALNERIX.Interfaces;
using ALNERIX.Services;
using Stubs.Registry;
using ZALNERIX_COMMON.Services;

namespace ALNERIX;

public static class Program
{
    public static void Main(string[] args)
    {
        try
        {
            IAppSettings appSettings = new AppSettings();
            // Windows uses RegistryService, and every other system uses CliFileRegistryService.
            IRegistryService registryService = OperatingSystem.IsWindows() ? new RegistryService() : new CliFileRegistryService();
            var pathsService = new PathsService(registryService, appSettings);
            var fileService = new FileService();
            var packageDetailsService = new PackageDetailsService();
            var packageService = new PackageService(pathsService, fileService, packageDetailsService, appSettings);
            var appService = new VAppService(pathsService, packageDetailsService, packageService, fileService);
            var mediaService = new VMediaService(pathsService, packageDetailsService, packageService, fileService);
            var processLaunchService = new ProcessLaunchService(appService, pathsService, new HardwareSettingsService());
            // Declared with using, so both LED services are disposed when the try block is left,
            // whether normally or by an exception.
            using var ledHostService = new LedHostService(pathsService);
            using var ledWinService = new LedWinService(pathsService);

            var commandRegistry = new CommandRegistry(appSettings);
            commandRegistry.RegisterCommand("version", new VersionCommand(appSettings, registryService, ledHostService, ledWinService));
            // SystemCommand gets its own HardwareSettingsService instance, separate from the one
            // ProcessLaunchService holds.
            commandRegistry.RegisterCommand("system", new SystemCommand(pathsService, new HardwareSettingsService(), appService, mediaService, packageService));
            commandRegistry.RegisterCommand("package", new PackageCommand(pathsService, fileService, packageDetailsService, packageService));
            commandRegistry.RegisterCommand("media", new MediaCommand(pathsService, packageDetailsService, mediaService, processLaunchService));
            commandRegistry.RegisterCommand("app", new AppCommand(pathsService, appService, processLaunchService));

            // global argument: -theme [name]
            int theme = Array.FindIndex(args, arg => arg.ToLower() == "-theme");
            // The match is case-insensitive, and only the first -theme is handled. For "-theme
            // dark app run foo", theme is 0, and args becomes "app run foo". A -theme with no name
            // after it is left in args.
            if (theme >= 0 && theme + 1 < args.Length)
            {
                Theme.SetTheme(args[theme + 1]);
                args = args.Where((_, i) => i != theme && i != theme + 1).ToArray();
            }

            if (args.Length > 0 && args[0].ToLower() == "help")
            {
                // "help media" passes ["media"] on, and "help" alone passes null.
                commandRegistry.ShowHelp(args.Length > 1 ? args[1..] : null);
            }
            else
            {
                commandRegistry.Execute(args);
            }
        }
        catch (Exception e)
        {
            Theme.WriteErrorLine($"Error: {e.Message}");
            Environment.ExitCode = 1;
        }
    }
}
