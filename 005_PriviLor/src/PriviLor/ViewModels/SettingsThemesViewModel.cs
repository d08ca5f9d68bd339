/*
 * Backs the theme settings page, offering the theme names from ThemeController, a fixed variant
 * list and a transparency value. RefreshCurrentValues copies AppSettings.Theme into these
 * selections. Saving writes the selections back, applies the theme to MainWindow and persists
 * AppSettings through the file service. Loading and defaulting update AppSettings and then
 * refresh.
 */
using Avalonia;
using ReactiveUI;
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using PriviLor.Models;
using PriviLor.Views;

namespace PriviLor.ViewModels
{
    public class SettingsThemesViewModel : SettingsViewBase
    {
        private ThemeController _ThemeController;
        private string _selectedTheme;
        private string _selectedThemeVariant;
        private int _transparencyValue;

        public ObservableCollection<string> ThemeNames { get; set; }
        public string SelectedTheme
        {
            get
            {
                return _selectedTheme;
            }
            set => this.RaiseAndSetIfChanged(ref _selectedTheme, value);
        }
        public ObservableCollection<string> ThemeVariants { get; set; }
        public string SelectedThemeVariant
        {
            get
            {
                return _selectedThemeVariant;
            }
            set => this.RaiseAndSetIfChanged(ref _selectedThemeVariant, value);
        }

        public int TransparencyValue 
        { 
            get
            {
                return _transparencyValue;
            }
            set => this.RaiseAndSetIfChanged(ref _transparencyValue, value);
        }

        public SettingsThemesViewModel()
        {
            InitializeServices();
            _ThemeController = DIUtils.GetRequiredService<ThemeController>();
            ThemeNames = _ThemeController.GetThemeNames();
            // These strings match the variant names that MainWindowViewModel.SetTheme maps to
            // Avalonia theme variants.
            ThemeVariants = new ObservableCollection<string>
            {
                "Default",
                "Light",
                "Dark"
            };
            this.SaveSettingsCommand = ReactiveCommand.Create(() => {
                SaveSettingsAction();
            });
            this.LoadSettingsCommand = ReactiveCommand.Create(() => {
                LoadSettingsAction();
            });
            this.DefaultSettingsCommand = ReactiveCommand.Create(() => {
                LoadDefaultSettingsAction();
            });
            RefreshCurrentValues();

        }
        public override void RefreshCurrentValues()
        {
            // Any exception, such as a null Theme, resets all three selections to the first list
            // entries and transparency 255.
            try
            {
                // A name that is not in the list falls back to the first entry. For example, a
                // stored theme that is no longer offered selects ThemeNames[0].
                var nameIndex = ThemeNames.IndexOf(_AppSettings.Theme.ThemeName) != -1 ? ThemeNames.IndexOf(_AppSettings.Theme.ThemeName) : 0;
                SelectedTheme = ThemeNames[nameIndex];
                var variantIndex = ThemeVariants.IndexOf(_AppSettings.Theme.ThemeVariant) != -1 ? ThemeVariants.IndexOf(_AppSettings.Theme.ThemeVariant) : 0;
                SelectedThemeVariant = ThemeVariants[variantIndex];
                TransparencyValue = _AppSettings.Theme.ThemeTransparency;
            }
            catch(Exception ex)
            {
                SelectedTheme = ThemeNames[0];
                SelectedThemeVariant = ThemeVariants[0];
                TransparencyValue = 255;
            }
        }

        private void SaveSettingsAction()
        {
            _AppSettings.Theme.ThemeName = SelectedTheme;
            _AppSettings.Theme.ThemeVariant = SelectedThemeVariant;
            _AppSettings.Theme.ThemeTransparency = TransparencyValue;
            
            // AppSettings is updated first, then the theme is applied, then the settings are
            // saved.
            DIUtils.GetRequiredService<MainWindow>().ApplyTheme();
            _FileIOService.SaveAppSettingsToFileAsync(_AppSettings);
            _App.SetFooterText("Settings Saved");
        }

        private void LoadSettingsAction()
        {
            // A null result leaves both the settings and the page untouched.
            var data = _FileIOService.LoadAppSettingsFromFile();
            if (data == null)
                return;
            _AppSettings.Theme.ThemeName = data.Theme.ThemeName;
            // Loading updates the settings and the page but does not reapply the theme to the
            // window.
            _AppSettings.UpdateTheme(data);
            RefreshCurrentValues();
            _App.SetFooterText("Settings Loaded");
        }

        private void LoadDefaultSettingsAction()
        {
            _AppSettings.DefaultTheme();
            RefreshCurrentValues();
            _App.SetFooterText("Settings Defaulted");
        }
    }
}
