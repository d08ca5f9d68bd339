/*
 * Code-behind for the themes settings view; InitializeComponent loads its AXAML.
 */
using Avalonia.Controls;

namespace PriviLor.Views;

public partial class SettingsThemesView : UserControl
{
    public SettingsThemesView()
    {
        InitializeComponent();
    }
}
