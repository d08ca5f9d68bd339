/*
 * Settings page for LightHouse that wires the three shared settings commands. Each action only
 * posts a footer message through App, and RefreshCurrentValues has no values to load.
 */
using ReactiveUI;


namespace PriviLor.ViewModels
{
    public class SettingsLightHouseViewModel : SettingsViewBase
    {
        public SettingsLightHouseViewModel()
        {
            // This has to run before any command fires, since every action uses _App.
            InitializeServices();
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

        }
        private void SaveSettingsAction()
        {
            _App.SetFooterText("Settings Saved");
        }
        private void LoadSettingsAction()
        {
            _App.SetFooterText("Settings Loaded");
        }

        private void LoadDefaultSettingsAction()
        {
            _App.SetFooterText("Settings Defaulted");
        }
    }
}
