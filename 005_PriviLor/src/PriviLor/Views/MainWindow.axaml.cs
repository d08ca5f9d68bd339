/*
 * Hosts the main window, takes its view model from the dependency container, and reloads its
 * markup and view model when the theme is reapplied.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using PriviLor.Models;
using PriviLor.ViewModels;


namespace PriviLor.Views;

/// <inheritdoc />
public partial class MainWindow : Window
{
    private MainWindowViewModel viewModel;

    /// <inheritdoc />
    public MainWindow()
    {
        InitializeComponent();
        // The view model is resolved after the markup loads, so the window's bindings use the
        // container's instance.
        DataContext = DIUtils.GetRequiredService<MainWindowViewModel>();

    }

    /// <summary>
    ///     Apply the theme updated change
    /// </summary>
    public void ApplyTheme()
    {
        (DataContext as MainWindowViewModel)?.ApplyThemeFromView();
        DataContext = DIUtils.GetRequiredService<MainWindowViewModel>();
        InitializeComponent();
        // Set again after InitializeComponent reloads the markup, so the rebuilt controls bind to
        // the container's view model.
        DataContext = DIUtils.GetRequiredService<MainWindowViewModel>();
        ExtendClientAreaTitleBarHeightHint = -1; // Reset the extra title bar height
    }

}
