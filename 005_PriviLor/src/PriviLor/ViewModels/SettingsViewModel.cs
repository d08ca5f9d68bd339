/*
 * Hosts the settings sub-pages: it creates four settings page view models once, builds the sidebar
 * buttons that select them, and swaps CurrentPage when a button's command runs. Each switch calls
 * RefreshCurrentValues on the page, so the page shows the current settings rather than what it
 * held when last left. The Hardware Advanced button appears only when ShowAdvancedHardwareSettings
 * is on at construction time.
 */
using ReactiveUI;
using System.Collections.ObjectModel;
using System.Reactive;
using PriviLor.Models;

namespace PriviLor.ViewModels
{
    public class SettingsViewModel : MainPageViewBase
    {
        private AppSettings? _AppSettings;
        private SettingsViewBase? _CurrentPage;
        public ObservableCollection<ButtonModel>? SettingViewButtons { get; set; }
        public ReactiveCommand<string, Unit>? SetCurrentViewCommand { get; set; }
        /// <summary>
        /// Array order fixes the indexes used by SetCurrentViewAction. The advanced page is created
        /// even when its button is hidden.
        /// </summary>
        private readonly SettingsViewBase[] Pages =
        {
           new SettingsLightHouseViewModel(),
           new SettingsThemesViewModel(),
           new SettingsHardwareViewModel(),
           new SettingsHardwareAdvancedViewModel()
        };
 
        public SettingsViewModel()
        {

            // This must come before PopulateButtonView, which reads ShowAdvancedHardwareSettings.
            _AppSettings = DIUtils.GetRequiredService<AppSettings>();

            PopulateButtonView();
            _CurrentPage = Pages[0];
            SetCurrentViewCommand = ReactiveCommand.Create<string>(SetCurrentViewAction);

        }
        /// <summary>
        /// Each button's command calls SetCurrentViewAction directly with the same string that is
        /// stored in Param.
        /// </summary>
        private void PopulateButtonView()
        {

            SettingViewButtons = new ObservableCollection<ButtonModel>();
            SettingViewButtons.Add(new ButtonModel
            {
                Name = "LightHouse",
                Command = new CommunityToolkit.Mvvm.Input.RelayCommand(() => { SetCurrentViewAction("SettingsLightHouseView"); }),
                Param = "SettingsLightHouseView"
            });
            SettingViewButtons.Add(new ButtonModel
            {
                Name = "Theme",
                Command = new CommunityToolkit.Mvvm.Input.RelayCommand(() => { SetCurrentViewAction("SettingsThemeView"); }),
                Param = "SettingsThemeView"
            });
            SettingViewButtons.Add(new ButtonModel
            {
                Name = "Hardware",
                Command = new CommunityToolkit.Mvvm.Input.RelayCommand(() => { SetCurrentViewAction("SettingsHardwareView"); }),
                Param = "SettingsHardwareView"
            });
            if (_AppSettings.ShowAdvancedHardwareSettings)
            {
                SettingViewButtons.Add(new ButtonModel
                {
                    Name = "Hardware Advanced",
                    Command = new CommunityToolkit.Mvvm.Input.RelayCommand(() => { SetCurrentViewAction("SettingsHardwareAdvancedView"); }),
                    Param = "SettingsHardwareAdvancedView"
                });
            }
        }

        public SettingsViewBase? CurrentPage
        {
            get
            {
                return _CurrentPage;
            }
            private set => this.RaiseAndSetIfChanged(ref _CurrentPage, value);
        }
        /// <summary>
        /// An unknown string keeps the current page but still refreshes it.
        /// </summary>
        private void SetCurrentViewAction(string viewStr)
        {
            switch (viewStr)
            {

                case "SettingsLightHouseView":
                    CurrentPage = Pages[0];
                    break;
                case "SettingsThemeView":
                    CurrentPage = Pages[1];
                    break;
                case "SettingsHardwareView":
                    CurrentPage = Pages[2];
                    break;
                case "SettingsHardwareAdvancedView":
                    CurrentPage = Pages[3];
                    break;

            }
            CurrentPage.RefreshCurrentValues();
        }



    }
}
