/*
 * Backs the hardware settings page: it copies values from the shared HardwareSettings into
 * bindable properties, lets the user edit them, and writes them back. RefreshCurrentValues is the
 * single path from model to view. Save, load and default each change the model first and then call
 * it, so the page shows what the model holds. Slider values are indexes into ThresholdTables, and
 * their setters rebuild the matching display text, which reads _AppSettings, so InitializeServices
 * has to run before any refresh.
 */
using Avalonia;
using ReactiveUI;
using System;
using System.Collections.ObjectModel;
using System.Runtime.Intrinsics.Arm;
using System.IO;
using PriviLor.Models;
using static PriviLor.Models.ThemeController;
using PriviLor.Models.Services;
using System.Text.Json;

namespace PriviLor.ViewModels
{
    public class SettingsHardwareViewModel : SettingsViewBase
    {
        /// <summary>
        /// Resolved from the DI container, so this is the same instance the rest of the app sees
        /// and changes.
        /// </summary>
        public HardwareSettings? _HardwareSettings;
        private string _selectedDitherMode;
        private int _ditherThresholdValue;
        private int _maxDitherValue;
        private string _ditherTresholdDisplayValue;
        private bool _enableBorderValue;
        private int _maxGammaValue;
        private int _gammaThresholdValue;
        private string _gammaTresholdDisplayValue;
        /// <summary>
        /// Working copy in user-facing form. RefreshCurrentValues builds it, and SaveSettingsAction
        /// reuses it, so a refresh has to have run before any save.
        /// </summary>
        private UserHardwareSettings _userHardwareSettings;
        public ObservableCollection<string> DitherModes { get; set; }
        public string CurrentProfile
        {
            get
            {
                return _currentProfile;
            }
            set => this.RaiseAndSetIfChanged(ref _currentProfile, value);
        }
        public string SelectedDitherMode
        {
            get
            {
                return _selectedDitherMode;
            }
            set => this.RaiseAndSetIfChanged(ref _selectedDitherMode, value);
        }

        public int DitherThresholdValue
        {
            get
            {
                return _ditherThresholdValue;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _ditherThresholdValue, value);
                // Keeps the display text in step with every change, including changes made by
                // RefreshCurrentValues.
                UpdateDitherThresholdDisplayValue();
            }
                
        }

        public int MaxDitherValue
        {
            get
            {
                return _maxDitherValue;
            }
            set => this.RaiseAndSetIfChanged(ref _maxDitherValue, value);
        }
        public string DitherTresholdDisplayValue
        {
            get
            {
                return _ditherTresholdDisplayValue;
            }
            set => this.RaiseAndSetIfChanged(ref _ditherTresholdDisplayValue, value);
        }

        public bool EnableBorderValue
        {
            get
            {
                return _enableBorderValue;
            }
            set => this.RaiseAndSetIfChanged(ref _enableBorderValue, value);
        }

        public int MaxGammaValue
        {
            get
            {
                return _maxGammaValue;
            }
            set => this.RaiseAndSetIfChanged(ref _maxGammaValue, value);
        }

        public int GammaThresholdValue
        {
            get
            {
                return _gammaThresholdValue;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref _gammaThresholdValue, value);
                UpdateGammaThresholdDisplayValue();
            }
        }
        public string GammaTresholdDisplayValue
        {
            get
            {
                return _gammaTresholdDisplayValue;
            }
            set => this.RaiseAndSetIfChanged(ref _gammaTresholdDisplayValue, value);
        }
        /// <summary>
        /// The first refresh in the constructor overwrites this with "Not Detected".
        /// </summary>
        public string _currentProfile = "Not Found";
        public SettingsHardwareViewModel()
        {
            // Services come first because the refresh at the end reaches _AppSettings through the
            // display-text updates.
            InitializeServices();
            _HardwareSettings = DIUtils.GetRequiredService<HardwareSettings>();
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
            // The profile stays "Not Detected" when there is no panel config or when any step in
            // the try block throws. Such exceptions are swallowed.
            CurrentProfile = "Not Detected";
            try
            {
                // Order matters: a mode's position in this list is the number SaveSettingsAction
                // stores as ditherMode, 0 for error diffusion and 1 for ordered.
                DitherModes = new ObservableCollection<string>
                {
                    DitherModeNames.Error_Diffusion.ToString(),
                    DitherModeNames.Ordered.ToString()
                };
                this.RaisePropertyChanged(nameof(DitherModes));
                _userHardwareSettings = _HardwareSettings.SoftwareSettings.ToUserHardwareSettings();
                if (_HardwareSettings != null && _HardwareSettings.CurrentPanelConfig!= null)
                {
                    CurrentProfile = _HardwareSettings.CurrentPanelConfig.model;
                }
            }
            catch(Exception)
            {
            }
            string ditherModeString = DitherModeNames.Error_Diffusion.ToString();
            // A dithmode of 0 or 1 picks the matching name, and any other value keeps error
            // diffusion. A name that is not found in DitherModes falls back to index 0.
            switch (_HardwareSettings.SoftwareSettings.dithmode)
            {
                case 0:
                    ditherModeString = DitherModeNames.Error_Diffusion.ToString();
                    break;
                case 1:
                    ditherModeString = DitherModeNames.Ordered.ToString();
                    break;

            }
            int index = DitherModes.IndexOf(ditherModeString)==-1 ? 0 : DitherModes.IndexOf(ditherModeString);
            SelectedDitherMode = DitherModes[index];
            
            // This is skipped only while no conversion has ever succeeded. If this call's
            // conversion threw, the object from the previous refresh is used.
            if (_userHardwareSettings != null)
            {
                DitherThresholdValue = _userHardwareSettings.ditherThresholdIndex;
                // The maximum is the last valid index of the table. For example, a 16-entry table
                // gives 15.
                MaxDitherValue = ThresholdTables.DitherThresholdTable.Length - 1;
                EnableBorderValue = _userHardwareSettings.drawBorder==1;
                MaxGammaValue = ThresholdTables.GammaThresholdTable.Length - 1;
                GammaThresholdValue = _userHardwareSettings.gammaThresholdIndex;
            }
        }

        /// <summary>
        /// With advanced settings off, index 7 gives "7 (Default)  ". With them on, the raw table
        /// entry at that index is added in brackets. Empty parts still leave their separating
        /// spaces.
        /// </summary>
        private void UpdateDitherThresholdDisplayValue()
        {
            string rawValueStr = "";
            if (_AppSettings.ShowAdvancedHardwareSettings)
            {
                rawValueStr = $"[Raw Value = {ThresholdTables.DitherThresholdTable[DitherThresholdValue]}]";
            }
            string defaultStr = "";
            if (DitherThresholdValue == 7)
            {
                defaultStr = "(Default)";
            }
            DitherTresholdDisplayValue = $"{DitherThresholdValue} {defaultStr} {rawValueStr} ";
        }
        /// <summary>
        /// Follows the same pattern as the dither text, with index 11 marked as the default.
        /// </summary>
        private void UpdateGammaThresholdDisplayValue()
        {
            string rawValueStr = "";
            if (_AppSettings.ShowAdvancedHardwareSettings)
            {
                rawValueStr = $"[Raw Value = {ThresholdTables.GammaThresholdTable[GammaThresholdValue]}]";
            }
            string defaultStr = "";
            if (GammaThresholdValue == 11)
            {
                defaultStr = "(Default)";
            }
            GammaTresholdDisplayValue = $"{GammaThresholdValue} {defaultStr} {rawValueStr} ";
        }

        /// <summary>
        /// Copies the bound values into the working copy and converts it back into
        /// SoftwareSettings. It then writes the ini file under LedHostPath and refreshes, so the
        /// page shows the converted values.
        /// </summary>
        private void SaveSettingsAction()
        {
            // The selected mode's position in DitherModes becomes the stored mode number.
            _userHardwareSettings.ditherMode = DitherModes.IndexOf(SelectedDitherMode);
            _userHardwareSettings.ditherThresholdIndex = DitherThresholdValue;
            _userHardwareSettings.drawBorder = EnableBorderValue==true ? 1 : 0;
            _userHardwareSettings.gammaThresholdIndex = GammaThresholdValue;

            _HardwareSettings.SoftwareSettings = _userHardwareSettings.ToSoftwareSettings();
            DIUtils.GetRequiredService<IHardwareSettingService>().WriteHardwareSettingsIni(_AppSettings.LedHostPath, _HardwareSettings);
            RefreshCurrentValues();
            _App.SetFooterText("Settings Saved");
        }
        /// <summary>
        /// Reads the ini file under LedHostPath and overwrites the shared settings with its
        /// contents before refreshing.
        /// </summary>
        private void LoadSettingsAction()
        {
            var data = DIUtils.GetRequiredService<IHardwareSettingService>().ReadHardwareSettingsIni(_AppSettings.LedHostPath);
            _HardwareSettings.UpdateAllHardwareSettings(data);
            RefreshCurrentValues();
            _App.SetFooterText("Settings Loaded");
        }
        private void LoadDefaultSettingsAction()
        {
            var panelConfigContainer = DIUtils.GetRequiredService<PanelConfigContainer>();
            // Resets the shared settings from a freshly constructed HardwareSettings.
            _HardwareSettings.UpdateAllHardwareSettings(new HardwareSettings());
            // Guarantees at least one panel config, so index 0 below exists. The default config
            // added here stays in the shared container.
            if(panelConfigContainer.PanelConfigList.Count == 0)
            {
                var panelConfigSettings = new PanelConfigSettings();
                panelConfigSettings.SetDefault();
                panelConfigContainer.PanelConfigList.Add(panelConfigSettings);
            }
            _HardwareSettings.CurrentPanelConfig.UpdateSettings(panelConfigContainer.PanelConfigList[0]);
            RefreshCurrentValues();
            _App.SetFooterText("Settings Defaulted");
        }
    }
}
