/*
 * Avalonia user control whose constructor only builds its layout from the paired markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace PriviLor.Views
{
    public partial class MainViewTemplate : UserControl
    {
        public MainViewTemplate()
        {
            InitializeComponent();
        }
    }
}
