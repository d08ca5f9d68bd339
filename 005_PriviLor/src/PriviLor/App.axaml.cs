/*
 * Sets up the Avalonia desktop application. Once the framework is ready, it builds the
 * Bootstrapper, which registers services in Splat's Locator and loads settings, and then it
 * registers and shows the main window. Other code can reach the App instance through the Locator
 * to flash a temporary footer message on the MainWindowViewModel or to swap the Fluent theme
 * palette. On shutdown the first request is cancelled so AppSettings can be saved asynchronously,
 * and the app then shuts itself down a second time with the _canClose flag set.
 */
using System;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using PriviLor.Models;
using PriviLor.Views;
using PriviLor.ViewModels;
using Avalonia.Controls;
using System.Threading.Tasks;
using System.Diagnostics;
using Avalonia.Styling;
using Avalonia.Data.Core.Plugins;
using ReactiveUI;
using Avalonia.Threading;
using Avalonia.Media;
using DialogHostAvalonia;
using Splat;
using System.Xml.Linq;
using  Avalonia.Themes.Fluent;
using System.ComponentModel.Design;

namespace PriviLor;

public class App : Application
{
    // Pre launch things
    private Bootstrapper bootstrapper;
    /// <summary>
    /// Starts false so the first shutdown request is cancelled; it is set to true only after
    /// settings are saved, which lets the repeated request through.
    /// </summary>
    private bool _canClose = false;
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);

    }

    MainWindowViewModel? _mainWindowViewModel { get; set; }

    /// <summary>
    /// Resolves the view model on first use and caches it; if resolving throws, the exception is
    /// swallowed and the call does nothing. An empty color leaves the current footer color in
    /// place, and a negative delay is clamped to zero, e.g. a delay of -500 waits 0 ms before
    /// clearing the text.
    /// </summary>
    public async Task SetFooterText(string footerText, string color="", int delay = 2000)
    {
        // Ensure MainWindow is initialized
        if (_mainWindowViewModel == null)
        {
            try
            {
                _mainWindowViewModel = DIUtils.GetRequiredService<MainWindowViewModel>();
            }
            catch
            {
                // Handle the case where MainWindow is not yet available
            }
        }
        // Show the message
        if (_mainWindowViewModel != null)
        {
            _mainWindowViewModel.FooterMessageText = footerText;
            if (color != "")
            {
                _mainWindowViewModel.FooterMessageColor = new SolidColorBrush(Color.Parse(color));
            }
            // Delay for a specified time
            await Task.Delay(Math.Max(delay, 0));

            // Hide the message
            _mainWindowViewModel.FooterMessageText = "";
        }
    }

    public void ApplyTheme(Theme theme, ThemeVariant variant, int transparency)
    {
        // Both palettes are rebuilt with the same transparency, so switching variant later still
        // uses the colors from this theme.
        var fluentTheme = new FluentTheme
        {
            Palettes =
            {
                [ThemeVariant.Light] = ThemeConverter.ToColorPaletteResources(theme.Light, transparency),
                [ThemeVariant.Dark]  = ThemeConverter.ToColorPaletteResources(theme.Dark, transparency)
            }
        };
        this.RequestedThemeVariant = variant;
        // First() throws if no FluentTheme is currently in Styles, so the application must start
        // with one; only the first one found is replaced.
        var oldTheme = this.Styles.OfType<FluentTheme>().First();
        this.Styles.Remove(oldTheme);

        this.Styles.Add(fluentTheme);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // Create a new Bootstrapper
            bootstrapper = new Bootstrapper();
            // Register the app for DI
            Locator.CurrentMutable.RegisterLazySingleton(() => this, typeof(App));
            // Generate Settings
            DIUtils.GetRequiredService<AppSettings>();
            // Avoid duplicate validations from both Avalonia and the CommunityToolkit. 
            // More info: https://docs.avaloniaui.net/docs/guides/development-guides/data-validation#manage-validationplugins
            BindingPlugins.DataValidators.RemoveAt(0);
            // Setup Views
            Locator.CurrentMutable.RegisterLazySingleton(() => new MainWindow { DataContext = DIUtils.GetRequiredService<MainWindowViewModel>() }, typeof(MainWindow));
            Trace.WriteLine("** Creating App Window **");
            desktop.MainWindow = DIUtils.GetRequiredService<MainWindow>();
            // Resolves the window registration again to apply its theme after it has been set as
            // the desktop main window.
            var mainWindow = DIUtils.GetRequiredService<MainWindow>();
            mainWindow.ApplyTheme();
            desktop.ShutdownRequested += DesktopOnShutdownRequested;

        }


        base.OnFrameworkInitializationCompleted();
    }

    private async void DesktopOnShutdownRequested(object? sender, ShutdownRequestedEventArgs e)
    {
        // Trace: on the first request _canClose is false, so the close is cancelled and settings
        // are saved. Shutdown() then raises this event again with _canClose true, e.Cancel becomes
        // false and the block is skipped.
        e.Cancel = !_canClose;

        if (!_canClose)
        {
            // Handle saving app settingss 
            IFileIOService fileIOService = DIUtils.GetRequiredService<IFileIOService>();
            AppSettings appSettings = DIUtils.GetRequiredService<AppSettings>();
            await fileIOService.SaveAppSettingsToFileAsync(appSettings);
            _canClose = true;
            if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            {
                desktop.Shutdown();
            }
            //shutdown sequence initiated.
        }
    }
}
