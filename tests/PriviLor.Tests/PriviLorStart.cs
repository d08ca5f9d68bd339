using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Core.Plugins;
using Avalonia.Headless;
using Avalonia.ReactiveUI;
using System.Reflection;
using PriviLor.Models;
using PriviLor.ViewModels;
using PriviLor.Views;

[assembly: Avalonia.Headless.AvaloniaTestApplication(typeof(PriviLor.Tests.PriviLorStart))]
// One start at a time: the app's services live in Splat's process-wide locator, its folders in environment variables
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PriviLor.Tests;

/// <summary>
/// Starts PriviLor as Program does (App.Initialize, then OnFrameworkInitializationCompleted with a desktop lifetime),
/// headless, on a fresh app-data folder, runtime folder and registry file.
/// </summary>
public sealed class PriviLorStart
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions()).UseReactiveUI();

    public string Root { get; }
    public string AppData => Path.Combine(Root, "config", "PriviLor");
    public string Runtime => Path.Combine(Root, "runtime");
    public string LedHostIni => Path.Combine(Runtime, "LedHost.ini");
    public App App { get; private set; } = null!;
    public TestLifetime Lifetime { get; } = TestLifetime.Create();

    public PriviLorStart()
    {
        Root = Directory.CreateTempSubdirectory("privilor-").FullName;
        Directory.CreateDirectory(Runtime);
        File.WriteAllText(Path.Combine(Root, "registry.json"), $$"""
            { "HKEY_CURRENT_USER\\Software\\Sollarex\\ZALNERIX": {
                "ZALNERIX_RUNTIME_PATH": "{{Runtime}}", "ZALNERIX_UTILITIES_PATH": "{{Runtime}}",
                "ZALNERIX_RUNTIME_VERSION": "1.2.3", "ZALNERIX_SDK_VERSION": "4.5" } }
            """);
    }

    /// <summary>Starts (again) on the same folders, as a user starting the program once more.</summary>
    public PriviLorStart Start()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        Environment.SetEnvironmentVariable("SOLLAREX_REGISTRY", Path.Combine(Root, "registry.json"));
        Environment.CurrentDirectory = Root;
        // The start removes the first data validator (process-wide); give each start one to remove
        BindingPlugins.DataValidators.Insert(0, new DataAnnotationsValidationPlugin());
        App = new App();
        App.Initialize();
        App.ApplicationLifetime = (IClassicDesktopStyleApplicationLifetime)(object)Lifetime;
        App.OnFrameworkInitializationCompleted();
        return this;
    }

    public static PriviLorStart First() => new PriviLorStart().Start();

    public MainWindowViewModel MainViewModel => DIUtils.GetRequiredService<MainWindowViewModel>();

    public SettingsViewModel Settings => (SettingsViewModel)Navigate("SettingsView");

    public ViewModelBase Navigate(string page)
    {
        MainViewModel.SetCurrentViewCommand.Execute(page).Subscribe();
        return MainViewModel.CurrentPage;
    }

    public T SettingsPage<T>(string name) where T : SettingsViewBase
    {
        Settings.SettingViewButtons!.Single(b => b.Name == name).Command!.Execute(null);
        return (T)Settings.CurrentPage!;
    }

    public string AppDataFile(string name) => File.ReadAllText(Path.Combine(AppData, name));
}

/// <summary>
/// The desktop lifetime the start hands the main window to (Avalonia's own one would stop the test dispatcher on Shutdown).
/// </summary>
public class TestLifetime : DispatchProxy
{
    private readonly Dictionary<string, object?> _properties = new();
    private EventHandler<ShutdownRequestedEventArgs>? _shutdownRequested;
    public int ShutdownCalls { get; private set; }
    public Window? MainWindow => _properties.GetValueOrDefault("MainWindow") as Window;

    public static TestLifetime Create() => (TestLifetime)(object)Create<IClassicDesktopStyleApplicationLifetime, TestLifetime>();

    /// <summary>What closing the window does: asks to shut down; [true] when nothing cancelled it.</summary>
    public bool RequestShutdown()
    {
        var e = new ShutdownRequestedEventArgs();
        _shutdownRequested?.Invoke(this, e);
        return !e.Cancel;
    }

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        switch (method!.Name)
        {
            case "add_ShutdownRequested":
                _shutdownRequested += (EventHandler<ShutdownRequestedEventArgs>)args![0]!;
                break;
            case "Shutdown":
                ShutdownCalls++;
                break;
            case var name when name.StartsWith("set_"):
                _properties[name[4..]] = args![0];
                break;
            case var name when name.StartsWith("get_"):
                return _properties.GetValueOrDefault(name[4..]);
        }
        return null;
    }
}
