/*
 * Code-behind for the settings view; InitializeComponent loads its AXAML layout.
 */
using Avalonia.Controls;

namespace PriviLor.Views;

public partial class SettingsView : UserControl
{
    public SettingsView()
    {
        InitializeComponent();
    }
}
