/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using Avalonia.Controls;

namespace PriviLor.Views;
public partial class LibraryDisplayView : UserControl
{
    public LibraryDisplayView()
    {
        InitializeComponent();
    }
}
