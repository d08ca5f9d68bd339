using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Data.Core.Plugins;
using Avalonia.Headless;
using Avalonia.ReactiveUI;
using System.Reflection;
using Avalonia.Platform.Storage;
using PriviLor.Models;
using PriviLor.Models.Services;
using Splat;
using ZALNERIX_Common.DTOs;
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
    /// <summary>
    /// The headless test attribute at the top of this file builds the app through this method.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions()).UseReactiveUI();

    public string Root { get; }
    public string AppData => Path.Combine(Root, "config", "PriviLor");
    public string Runtime => Path.Combine(Root, "runtime");
    public string LedHostIni => Path.Combine(Runtime, "LedHost.ini");
    public App App { get; private set; } = null!;
    /// <summary>
    /// One lifetime per instance, kept across restarts, so its shutdown handlers and calls add up.
    /// </summary>
    public TestLifetime Lifetime { get; } = TestLifetime.Create();

    public PriviLorStart()
    {
        Root = Directory.CreateTempSubdirectory("privilor-").FullName;
        Directory.CreateDirectory(Runtime);
        // The $$ raw string keeps single braces as JSON and fills in only {{Runtime}}.
        File.WriteAllText(Path.Combine(Root, "registry.json"), $$"""
            { "HKEY_CURRENT_USER\\Software\\Sollarex\\ZALNERIX": {
                "ZALNERIX_RUNTIME_PATH": "{{Runtime}}", "ZALNERIX_UTILITIES_PATH": "{{Runtime}}",
                "ZALNERIX_RUNTIME_VERSION": "1.2.3", "ZALNERIX_SDK_VERSION": "4.5" } }
            """);
    }

    /// <summary>Starts (again) on the same folders, as a user starting the program once more.</summary>
    public PriviLorStart Start()
    {
        // App data then lands in Root\config, which AppData mirrors.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        Environment.SetEnvironmentVariable("SOLLAREX_REGISTRY", Path.Combine(Root, "registry.json"));
        // Relative files the app writes land in Root.
        Environment.CurrentDirectory = Root;
        // The start removes the first data validator (process-wide); give each start one to remove
        BindingPlugins.DataValidators.Insert(0, new DataAnnotationsValidationPlugin());
        App = new App();
        App.Initialize();
        // The lifetime must be set before OnFrameworkInitializationCompleted, which hands the main
        // window to it.
        App.ApplicationLifetime = (IClassicDesktopStyleApplicationLifetime)Lifetime;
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
        // Single throws if no button, or more than one, has that name.
        Settings.SettingViewButtons!.Single(b => b.Name == name).Command!.Execute(null);
        return (T)Settings.CurrentPage!;
    }

    public string AppDataFile(string name) => File.ReadAllText(Path.Combine(AppData, name));

    /// <summary>Writes PanelProfiles.json (before a start) with one default profile per model, xsiz 64 times its place.</summary>
    public PriviLorStart WriteProfiles(params string[] models)
    {
        var container = new PanelConfigContainer();
        foreach (var model in models)
            container.PanelConfigList.Add(new PanelConfigSettings { model = model, xsiz = 64 * (container.PanelConfigList.Count + 1) });
        Directory.CreateDirectory(AppData);
        new JsonService().WriteJsonFile(Path.Combine(AppData, "PanelProfiles.json"), container);
        return this;
    }

    /// <summary>The Hardware Advanced page made as SettingsViewModel makes it, over file pickers that answer what the test sets.</summary>
    public SettingsHardwareAdvancedViewModel AdvancedPage(out Pickers pickers)
    {
        // The current service is wrapped before the new one is registered, so calls other than the
        // pickers still reach the app's service.
        pickers = Pickers.Over(DIUtils.GetRequiredService<IFileIOService>());
        Locator.CurrentMutable.RegisterConstant((IFileIOService)pickers, typeof(IFileIOService));
        // The view model is built after the registration, so it resolves the pickers.
        return new SettingsHardwareAdvancedViewModel();
    }
}

/// <summary>The app's IFileIOService with its file and folder pickers answering Picked (a path) instead of asking a user.</summary>
public class Pickers : DispatchProxy
{
    private IFileIOService _service = null!;
    public string? Picked { get; set; }

    public static Pickers Over(IFileIOService service)
    {
        // Create returns a generated type derived from Pickers, so this cast holds.
        var pickers = (Pickers)Create<IFileIOService, Pickers>();
        pickers._service = service;
        return pickers;
    }

    /// <summary>
    /// A null Picked answers as a cancelled picker. Otherwise Picked must be an absolute path, or
    /// new Uri throws.
    /// </summary>
    protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
    {
        "DoOpenFolderPickerAsync" => Task.FromResult(Picked == null ? null : Bag.Of<IStorageFolder>(("Path", new Uri(Picked)))),
        "DoOpenFilePickerAsync" or "DoSaveFilePickerAsync" => Task.FromResult(Picked == null ? null : Bag.Of<IStorageFile>(("Path", new Uri(Picked)))),
        _ => method.Invoke(_service, args)
    };
}

/// <summary>
/// An object of an interface Avalonia does not let user code implement: its properties kept in a bag, calls answered by Call.
/// </summary>
public class Bag : DispatchProxy
{
    private readonly Dictionary<string, object?> _properties = new();

    public static T Of<T>(params (string Name, object? Value)[] properties) where T : class
    {
        var bag = Create<T, Bag>();
        foreach (var (name, value) in properties)
            ((Bag)(object)bag)._properties[name] = value;
        return bag;
    }

    public object? this[string name] => _properties.GetValueOrDefault(name);

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        // get_X returns property X, or null when it was never set.
        if (method!.Name.StartsWith("get_"))
            return _properties.GetValueOrDefault(method.Name[4..]);
        if (method.Name.StartsWith("set_"))
            _properties[method.Name[4..]] = args![0];
        return Call(method.Name, args);
    }

    protected virtual object? Call(string name, object?[]? args) => null;
}

/// <summary>
/// The desktop lifetime the start hands the main window to (Avalonia's own one would stop the test dispatcher on Shutdown).
/// </summary>
public class TestLifetime : Bag
{
    private EventHandler<ShutdownRequestedEventArgs>? _shutdownRequested;
    public int ShutdownCalls { get; private set; }
    public Window? MainWindow => this["MainWindow"] as Window;

    public static TestLifetime Create() => (TestLifetime)Create<IClassicDesktopStyleApplicationLifetime, TestLifetime>();

    /// <summary>What closing the window does: asks to shut down; [true] when nothing cancelled it.</summary>
    public bool RequestShutdown()
    {
        var e = new ShutdownRequestedEventArgs();
        // Any handler may set Cancel to keep the app running.
        _shutdownRequested?.Invoke(this, e);
        return !e.Cancel;
    }

    protected override object? Call(string name, object?[]? args)
    {
        if (name == "add_ShutdownRequested")
            _shutdownRequested += (EventHandler<ShutdownRequestedEventArgs>)args![0]!;
        // Shutdown is only counted; nothing stops the test dispatcher.
        if (name == "Shutdown")
            ShutdownCalls++;
        return null;
    }
}
