/*
 * Code-behind for the LightHouse settings view; InitializeComponent loads its AXAML.
 */
using Avalonia.Controls;

namespace PriviLor.Views;

public partial class SettingsLightHouseView : UserControl
{
    public SettingsLightHouseView()
    {
        InitializeComponent();
    }
}
