/*
 * Drives the main window: it resolves its services from the DI container, builds a version string
 * from three registry values, and switches the shown page among three page view models that are
 * created once and reused. The registry service has to be resolved before BuildVersionText runs,
 * because that method reads through it. ApplyThemeFromView reads the saved theme from AppSettings
 * and passes it to SetTheme. SetTheme normalises the theme name and variant before handing them to
 * App.ApplyTheme.
 */
using Avalonia.Media;
using ReactiveUI;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using PriviLor.Models;
using PriviLor.Views;

namespace PriviLor.ViewModels
{
    public class MainWindowViewModel : ViewModelBase, IActivatableViewModel
    {
        private IRegistryService _RegistryAccessor;
        private IProgramLauncher _ProgramLauncher;
        private ThemeController _ThemeManager;
        private App _AvaloniaApp;
        private AppSettings _AppSettings;
        private IFileIOService _FileIOService;
        private MainWindow? _MainWindow;
        private SolidColorBrush _footerMessageColor;
        private bool _isUpdateAvailable;
        private MainPageViewBase _CurrentPage;
        private string _Version_info_text;
        private string _footerMessageText;
        public ViewModelActivator Activator { get; }
        /// <summary>
        /// Created once with this object, so each page keeps its state when the user switches away
        /// and back. SetCurrentViewAction indexes this array as 0 Library, 1 Store, 2 Settings.
        /// </summary>
        private readonly MainPageViewBase[] Pages =
        {
                new LibraryViewModel(),
                new StoreViewModel(),
                new SettingsViewModel()
        };
        public MainWindowViewModel()
        {
            _RegistryAccessor = DIUtils.GetRequiredService<IRegistryService>();
            _ProgramLauncher = DIUtils.GetRequiredService<IProgramLauncher>();
            _ThemeManager = DIUtils.GetRequiredService<ThemeController>();
            _AvaloniaApp = DIUtils.GetRequiredService<App>();
            _AppSettings = DIUtils.GetRequiredService<AppSettings>();
            _FileIOService = DIUtils.GetRequiredService<IFileIOService>();
            // The Library page is the first page shown.
            _CurrentPage = Pages[0];
            // This must follow the registry service lookup above, because BuildVersionText reads
            // through _RegistryAccessor.
            _Version_info_text = BuildVersionText();
            SetCurrentViewCommand = ReactiveCommand.Create<string>(SetCurrentViewAction);
            TestSnackBarCommand = ReactiveCommand.Create(TestSnackBarAction);
            _isUpdateAvailable = CheckForUpdates();

            Activator = new ViewModelActivator();
            this.WhenActivated(disposables =>
            {
                Disposable
                    .Create(() =>
                    {
                    })
                    .DisposeWith(disposables);
            });
        }


        public ReactiveCommand<string, Unit> SetCurrentViewCommand { get; }
        public ReactiveCommand<Unit, Unit> TestSnackBarCommand { get; }
        public SolidColorBrush FooterMessageColor
        {
            get
            {
                return _footerMessageColor;
            }
            set => this.RaiseAndSetIfChanged(ref _footerMessageColor, value);
        }

        public string Version_info_text
        {
            get
            {
                return _Version_info_text;
            }
            set => this.RaiseAndSetIfChanged(ref _Version_info_text, value);
        }

        public string FooterMessageText
        {
            get
            {
                return _footerMessageText;
            }
            set => this.RaiseAndSetIfChanged(ref _footerMessageText, value);
        }

        /// <summary>
        /// Each of the three values falls back to "Not Detected" when the value is missing under
        /// the HKEY_CURRENT_USER key, so the text always has all three parts. For example, when
        /// only the runtime value exists, LightHouse and SDK both read "Not Detected".
        /// </summary>
        private string BuildVersionText()
        {
            string keyName = @"HKEY_CURRENT_USER\Software\Sollarex\ZALNERIX";
            string runtimeVersion = "Not Detected";
            if (_RegistryAccessor.ValueExists(keyName, "ZALNERIX_RUNTIME_VERSION"))
            {
                runtimeVersion = _RegistryAccessor.GetValue(keyName, "ZALNERIX_RUNTIME_VERSION");
            }
            string lighthouseVersion = "Not Detected";
            if (_RegistryAccessor.ValueExists(keyName, "ZALNERIX_LIGHTHOUSE_VERSION"))
            {
                lighthouseVersion = _RegistryAccessor.GetValue(keyName, "ZALNERIX_LIGHTHOUSE_VERSION");
            }
            string sdkVersion = "Not Detected";
            if (_RegistryAccessor.ValueExists(keyName, "ZALNERIX_SDK_VERSION"))
            {
                sdkVersion = _RegistryAccessor.GetValue(keyName, "ZALNERIX_SDK_VERSION");
            }

            return $"ZALNERIX PLATFORM INSTALLED: Runtime: {runtimeVersion}, LightHouse: {lighthouseVersion}, SDK: {sdkVersion}";
        }


        public MainPageViewBase CurrentPage
        {
            get
            {
                return _CurrentPage;
            }
            // The setter is private, so the page changes only through SetCurrentViewCommand.
            private set => this.RaiseAndSetIfChanged(ref _CurrentPage, value);
        }
        public bool IsUpdateAvailable
        {
            get
            {
                return _isUpdateAvailable;
            }
            set => this.RaiseAndSetIfChanged(ref _isUpdateAvailable, value);
        }
        private void TestSnackBarAction()
        {
            // MainWindow is resolved on first use and then cached in _MainWindow for later calls.
            if(_MainWindow == null)
            {
                _MainWindow = DIUtils.GetRequiredService<MainWindow>();
            }
            
            _MainWindow.ApplyTheme();
        }
        private void SetCurrentViewAction(string viewStr)
        {
            // Any string other than these three leaves the current page unchanged.
            switch (viewStr)
            {
                case "LibraryView":
                    {
                        CurrentPage = Pages[0];
                    }
                    break;
                case "StoreView":
                    {
                        CurrentPage = Pages[1];
                    }
                    break;
                case "SettingsView":
                    {
                        CurrentPage = Pages[2];
                    }
                    break;
            }
        }
        private bool CheckForUpdates()
        {
            return true;
        }
        public void ApplyThemeFromView()
        {
            // A theme is applied only when both the name and the variant are set. Otherwise the
            // current theme stays.
            if(_AppSettings.Theme.ThemeName != null && _AppSettings.Theme.ThemeVariant != null)
            {
                SetTheme(_AppSettings.Theme.ThemeName, _AppSettings.Theme.ThemeVariant, _AppSettings.Theme.ThemeTransparency);

            }
        }


        /// <summary>
        /// An unknown theme name falls back to the "Default" dictionary entry, and an unknown
        /// variant stays ThemeVariant.Default. For example, ("Missing", "Dark", 200) applies the
        /// "Default" theme in Dark with transparency 200.
        /// </summary>
        private void SetTheme(string themeName, string themeVariantName, int themeTransparencyValue)
        {
            Avalonia.Styling.ThemeVariant themeVariant = Avalonia.Styling.ThemeVariant.Default;
            if (!_ThemeManager.themes.Themes.ContainsKey(themeName))
            {
                themeName = "Default";
            }
            switch (themeVariantName)
            {
                case "Default":
                    themeVariant = Avalonia.Styling.ThemeVariant.Default;
                    break;
                case "Dark":
                    themeVariant = Avalonia.Styling.ThemeVariant.Dark;
                    break;
                case "Light":
                    themeVariant = Avalonia.Styling.ThemeVariant.Light;
                    break;
            }
            // A NullReferenceException is rethrown as it is. Any other failure is wrapped in a
            // NullReferenceException that keeps the original as its inner exception.
            try
            {
                _AvaloniaApp.ApplyTheme(_ThemeManager.themes.Themes[themeName], themeVariant, themeTransparencyValue);
            }
            catch (NullReferenceException nEx)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new NullReferenceException("The theme or theme manager is null.", ex);
            }
        }
    }
}
