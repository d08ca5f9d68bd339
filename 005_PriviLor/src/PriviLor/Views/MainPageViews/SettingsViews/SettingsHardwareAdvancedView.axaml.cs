/*
 * Avalonia user control whose constructor just loads its markup-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Input;

namespace PriviLor.Views;

public partial class SettingsHardwareAdvancedView : UserControl
{
    public SettingsHardwareAdvancedView()
    {
        InitializeComponent();
    }
}
