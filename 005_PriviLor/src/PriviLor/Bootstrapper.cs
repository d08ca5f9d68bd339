/*
 * Registers the application's services as lazy singletons in Splat's Locator and then runs the
 * startup load sequence against them. Initialize opens a fresh trace log and prepares file paths.
 * It then loads app settings, themes, panel profiles and hardware settings in that order, writing
 * a default file whenever a load returns null. Later steps depend on earlier ones: app settings
 * decide the LedHost path and the panel profile location, and the loaded panel profiles supply the
 * fallback hardware panel config. The panel container is registered as a singleton only after it
 * has been loaded or generated.
 */
using ReactiveUI;
using Splat;
using System.Diagnostics;
using System.IO;
using System.Windows;
using PriviLor.Models;
using PriviLor.Models.Services;
using PriviLor.ViewModels;
using PriviLor.Views;
using static System.Net.Mime.MediaTypeNames;
using Stubs.Registry;

namespace PriviLor {
    public class Bootstrapper
    {
        public Bootstrapper()
        {
        
            // Registration must come first because Initialize resolves the services registered
            // here.
            ConfigureServices();
            Initialize();
        }


        private static void ConfigureServices()
        {
            var services = Locator.CurrentMutable;
            // On Windows the registry-backed service is used; on other systems a
            // PriviLorFileRegistryService is registered behind the same interface.
            services.RegisterLazySingleton(() => OperatingSystem.IsWindows() ? new RegistryService() : (IRegistryService)new PriviLorFileRegistryService(), typeof(IRegistryService));
            services.RegisterLazySingleton(() => new ProgramLauncher(), typeof(IProgramLauncher));
            services.RegisterLazySingleton(() => new ThemeController(), typeof(ThemeController));
            services.RegisterLazySingleton(() => new AppSettings(), typeof(AppSettings));
            services.RegisterLazySingleton(() => new JsonService(), typeof(IJsonService));
            // Factories resolve their dependencies only when first requested, so the order of
            // these registrations does not matter as long as all of them run before anything is
            // resolved.
            services.RegisterLazySingleton(() => new FileIOService(DIUtils.GetRequiredService<IJsonService>()), typeof(IFileIOService));
            services.RegisterLazySingleton(() => new HardwareSettings(), typeof(HardwareSettings));
            services.RegisterLazySingleton(() => new HardwareSettingsService(DIUtils.GetRequiredService<IJsonService>()), typeof(IHardwareSettingService));
            services.RegisterLazySingleton(() => new MainWindowViewModel(), typeof(MainWindowViewModel));
            services.RegisterLazySingleton(() => new MainWindow(), typeof(MainWindow));
        }
        public void Initialize()
        {
            // Setup the Trace log
            string traceLog = "LastRun.log";
            // The relative path resolves against the working directory; deleting the file first
            // means the log holds only the current run.
            if (File.Exists(traceLog))
            {
                // Delete the file
                File.Delete(traceLog);
            }
            Trace.Listeners.Add(new TextWriterTraceListener(traceLog));
            // AutoFlush writes each trace line to disk immediately, so the log stays complete even
            // if the app stops unexpectedly.
            Trace.AutoFlush = true;
            Trace.WriteLine("*** Welcome To PriviLor ***");
            Trace.WriteLine("** Bootstrapper Initializing**");
            // Manage the file system
            IFileIOService fileIOService = DIUtils.GetRequiredService<IFileIOService>();
            Trace.WriteLine("\nInitalizing Paths...");
            fileIOService.InitalizePaths();
            //Try to Open the Settings
            Trace.WriteLine("\nLoading AppSettings...");
            var appSettings = DIUtils.GetRequiredService<AppSettings>();
            var loadedAppSettings = fileIOService.LoadAppSettingsFromFile();
            if (loadedAppSettings != null)
            {
                Trace.WriteLine("AppSettings loaded successfully");
                // Values are copied into the already registered singleton instead of replacing it,
                // so every holder of that AppSettings instance sees the loaded values.
                appSettings.UpdateAllAppSettings(loadedAppSettings);
            }
            else
            {
                Trace.Write("AppSettings.json not found generating new file...");
                // When no settings are loaded, the default-constructed settings are written out so
                // the next run finds a file.
                fileIOService.SaveAppSettingsToFile(appSettings);
                Trace.Write(" Done.\n");
            }
            //Try to Open the Themes
            Trace.Write("\nLoading Themes...");
            ThemeController _themeController = DIUtils.GetRequiredService<ThemeController>();
            _themeController.themes = _themeController.LoadThemesFromFile(fileIOService.GetFilePath(IFileIOService.FilePaths.ThemesJson));
            if (_themeController.themes != null)
            {
                Trace.Write("Done\n");
            }
            else
            {
                Trace.Write("\nThemes.json not found generating new file...");
                // Falls back to the built-in default themes and saves them to the themes path.
                _themeController.themes ??= ThemeController.GetDefaultThemes();
                _themeController.SaveThemes(fileIOService.GetFilePath(IFileIOService.FilePaths.ThemesJson));
                Trace.Write(" Done.\n");
            }

            // Runs before the LedHost.ini read below, which uses appSettings.LedHostPath.
            if (appSettings.GetLedHostPathFromRegistry == true)
            {
                appSettings.GetLedHostIniFromRegistry();
            }
            if (appSettings.OveridePanelProfilesDirectory == true)
            {
                // Must happen before the panel profiles are loaded, because that load takes its
                // path from fileIOService.
                fileIOService.SetPath(IFileIOService.FilePaths.HardwarePanelConfigJson, appSettings.PanelProfilePath);
            }

            // Load the Panel profiles
            Trace.Write("Loading PanelConfigs...");
            IHardwareSettingService _hardwareService = DIUtils.GetRequiredService<IHardwareSettingService>();
            var _panelContainer = _hardwareService.LoadPanelConfigSettings(fileIOService.GetFilePath(IFileIOService.FilePaths.HardwarePanelConfigJson));
            if (_panelContainer != null)
            {
                Trace.Write("Done\n");
            }
            else
            {
                Trace.Write("PanelProfiles.json not found generating new file...");
                // Generate some default panel configs
                _panelContainer = new PanelConfigContainer();
                PanelConfigSettings panelConfigSettings = new PanelConfigSettings();
                panelConfigSettings.SetDefault();
                // A single default profile is added, so PanelConfigList[0] exists for the hardware
                // fallback below.
                _panelContainer.PanelConfigList.Add(panelConfigSettings);
                // Save the Panel container
                _hardwareService.SavePanelConfigSettings(fileIOService.GetFilePath(IFileIOService.FilePaths.HardwarePanelConfigJson), _panelContainer);
            }
            Trace.WriteLine("Register Panels");
            // The lambda captures the local container, so the registered singleton is the exact
            // instance loaded or generated above.
            Locator.CurrentMutable.RegisterLazySingleton(() => _panelContainer, typeof(PanelConfigContainer));

            // Load Hardware Settings
            Trace.WriteLine("Loading Hardware Settings...");

            var hardwareSettings = DIUtils.GetRequiredService<HardwareSettings>();
            
            // Trying to load LedHost.ini
            Trace.WriteLine("Attempting to read the LedHost.ini...");
            var fileLoadHadwareSettings = _hardwareService.ReadHardwareSettingsIni(appSettings.LedHostPath);
            if(fileLoadHadwareSettings == null)
            {
                Trace.WriteLine("Couldn't load LedHost.ini making a default");
                // Without a readable LedHost.ini, the current panel config is filled from the
                // first panel profile in the container.
                hardwareSettings.CurrentPanelConfig.UpdateSettings(_panelContainer.PanelConfigList[0]);
            }
            else
            {
                Trace.WriteLine("Applying Loaded Settings");
                hardwareSettings.UpdateAllHardwareSettings(fileLoadHadwareSettings);
            }

            Trace.WriteLine("** Bootstrapper Initialation Complete **");
        }
    }
}
