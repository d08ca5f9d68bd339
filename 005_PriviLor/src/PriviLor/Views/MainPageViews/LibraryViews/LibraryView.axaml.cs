/*
 * Avalonia user control code-behind; its constructor only loads the layout defined in the paired
 * markup through InitializeComponent.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Newtonsoft.Json;
using System.Net.Http;
using PriviLor.ViewModels;


namespace PriviLor.Views;

public partial class LibraryView : UserControl
{
    public LibraryView()
    {
        InitializeComponent();
    }
}
