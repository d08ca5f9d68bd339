/*
 * Code-behind for the store view; InitializeComponent loads its AXAML layout.
 */
using Avalonia.Controls;

namespace PriviLor.Views;

public partial class StoreView : UserControl
{
    public StoreView()
    {
        InitializeComponent();
    }
}
