/*
 * Code-behind for an Avalonia user control whose constructor only loads its markup.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;

namespace PriviLor.Views
{
    public partial class SettingsHardwareView : UserControl
    {
        public SettingsHardwareView()
        {
            // Builds the controls declared in markup; without it the view stays empty.
            InitializeComponent();
        }
    }
}
