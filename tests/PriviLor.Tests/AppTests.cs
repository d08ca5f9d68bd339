/*
 * Headless xUnit tests that start the app through PriviLorStart, each on a fresh temporary root.
 * They check the files a first start writes and a later start reads, the text each page shows, the
 * settings menu, how themes and footer messages are applied, and that closing saves before
 * shutting down. Services are fetched through DIUtils after each Start, so they hold what the
 * latest start loaded. Writes the app makes in the background are polled with WaitFor instead of
 * being read once.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using Avalonia.VisualTree;
using PriviLor.Models;
using PriviLor.ViewModels;
using PriviLor.Views;
using Xunit;
using ZALNERIX_Common.DTOs;

namespace PriviLor.Tests;

public class AppTests
{
    [AvaloniaFact]
    public void FirstStartWritesItsFilesAndTheNextStartReadsThem()
    {
        // A first start on an empty app-data folder creates the three JSON files and the log, and
        // the hardware settings begin on model VX2.
        var start = PriviLorStart.First();
        foreach (var file in new[] { "AppSettings.json", "Themes.json", "PanelProfiles.json" })
            Assert.True(File.Exists(Path.Combine(start.AppData, file)), file);
        Assert.Contains("Bootstrapper Initialation Complete", File.ReadAllText(Path.Combine(start.Root, "LastRun.log")));
        Assert.Equal("VX2", DIUtils.GetRequiredService<HardwareSettings>().CurrentPanelConfig.model);

        // Both edits replace exact text, so they depend on the written JSON having a space after
        // each colon. If it does not, Replace changes nothing and the checks after the restart
        // fail.
        File.WriteAllText(Path.Combine(start.AppData, "AppSettings.json"), start.AppDataFile("AppSettings.json").Replace("\"ShowAdvancedHardwareSettings\": false", "\"ShowAdvancedHardwareSettings\": true"));
        File.WriteAllText(Path.Combine(start.AppData, "PanelProfiles.json"), start.AppDataFile("PanelProfiles.json").Replace("VX2", "VX3"));
        // The second start uses the same folders, so it must read the edited files and not write
        // defaults over them.
        start.Start();

        Assert.True(DIUtils.GetRequiredService<AppSettings>().ShowAdvancedHardwareSettings);
        Assert.Equal("VX3", DIUtils.GetRequiredService<PanelConfigContainer>().PanelConfigList[0].model);
        Assert.Equal("VX3", DIUtils.GetRequiredService<HardwareSettings>().CurrentPanelConfig.model);
    }

    [AvaloniaFact]
    public void EachPageShowsItsViewWithWhatItsViewModelHolds()
    {
        var start = PriviLorStart.First();
        var window = DIUtils.GetRequiredService<MainWindow>();
        window.Show();
        // Queued dispatcher jobs run first, so that bindings and page changes are on screen. It
        // then collects the text of every TextBlock and of every Button whose Content is a string.
        string[] Shown()
        {
            Dispatcher.UIThread.RunJobs();
            return window.GetVisualDescendants().Select(v => v is Button { Content: string s } ? s : (v as TextBlock)?.Text).OfType<string>().ToArray();
        }

        Assert.Equal(window, start.Lifetime.MainWindow);
        Assert.Contains("Display", Shown());
        Assert.Contains("Apps", Shown());
        Assert.IsType<StoreViewModel>(start.Navigate("StoreView"));
        Assert.Contains("Store SideBar View", Shown());
        start.Navigate("SettingsView");
        Assert.Contains("Save Settings", Shown());
        Assert.DoesNotContain(Shown(), s => s.StartsWith("Not Found"));
    }

    [AvaloniaTheory]
    [InlineData(false, new[] { "LightHouse", "Theme", "Hardware" })]
    [InlineData(true, new[] { "LightHouse", "Theme", "Hardware", "Hardware Advanced" })]
    public void SettingsMenuSwitchesBetweenItsPages(bool advanced, string[] names)
    {
        // This start is not run yet, so AppSettings.json can be written before the first start
        // reads it.
        var start = new PriviLorStart();
        Directory.CreateDirectory(start.AppData);
        // bool.ToString gives "True" or "False", so ToLower is needed to make a JSON literal. The
        // file holds only this one property.
        File.WriteAllText(Path.Combine(start.AppData, "AppSettings.json"), $"{{ \"ShowAdvancedHardwareSettings\": {advanced.ToString().ToLower()} }}");
        start.Start();

        Assert.Equal(names, start.Settings.SettingViewButtons!.Select(b => b.Name));
        var locator = new ViewLocator();
        foreach (var name in names)
        {
            var page = start.SettingsPage<SettingsViewBase>(name);
            // Every menu entry must build a real view through ViewLocator, not a TextBlock.
            Assert.IsNotType<TextBlock>(locator.Build(page));
        }
        Assert.IsType<SettingsThemesViewModel>(start.SettingsPage<SettingsViewBase>("Theme"));
    }

    [AvaloniaFact]
    public async Task ThemeIsAppliedSavedLoadedAndDefaulted()
    {
        var start = PriviLorStart.First();
        var themes = start.SettingsPage<SettingsThemesViewModel>("Theme");
        Assert.Equal(new[] { "Default", "Sollarex" }, themes.ThemeNames);

        // Saving applies the theme at once. The variant becomes Dark, and TransparencyValue 100
        // becomes the alpha of RegionColor in the dark palette of the single FluentTheme.
        themes.SelectedTheme = "Sollarex";
        themes.SelectedThemeVariant = "Dark";
        themes.TransparencyValue = 100;
        themes.SaveSettingsCommand!.Execute().Subscribe();
        Assert.Equal(ThemeVariant.Dark, start.App.RequestedThemeVariant);
        var fluent = Assert.Single(start.App.Styles.OfType<FluentTheme>());
        Assert.Equal(100, fluent.Palettes[ThemeVariant.Dark].RegionColor.A);
        Assert.Equal("Settings Saved", start.MainViewModel.FooterMessageText);
        // The file is written in the background, so it is polled rather than read once.
        await WaitFor(() => start.AppDataFile("AppSettings.json").Contains("\"ThemeName\": \"Sollarex\""));

        // Default resets only the page's fields, to Default, Default and 255. Load then brings
        // back what Save wrote.
        themes.DefaultSettingsCommand!.Execute().Subscribe();
        Assert.Equal(("Default", "Default", 255), (themes.SelectedTheme, themes.SelectedThemeVariant, themes.TransparencyValue));
        themes.LoadSettingsCommand!.Execute().Subscribe();
        Assert.Equal(("Sollarex", "Dark", 100), (themes.SelectedTheme, themes.SelectedThemeVariant, themes.TransparencyValue));

        // When the file is gone, Load leaves the page as it was instead of falling back to
        // defaults.
        File.Delete(Path.Combine(start.AppData, "AppSettings.json"));
        themes.LoadSettingsCommand!.Execute().Subscribe();
        Assert.Equal("Sollarex", themes.SelectedTheme);
    }

    [AvaloniaFact]
    public async Task FooterShowsAMessageThenClearsItAndTheVersions()
    {
        var start = PriviLorStart.First();
        // The text and colour appear at once. The returned task completes only after the message
        // has been cleared again.
        var footer = start.App.SetFooterText("Hello", "#FF112233", 50);
        Assert.Equal("Hello", start.MainViewModel.FooterMessageText);
        Assert.Equal(Avalonia.Media.Color.Parse("#FF112233"), start.MainViewModel.FooterMessageColor.Color);
        await footer;
        Assert.Equal("", start.MainViewModel.FooterMessageText);
        // The version line is built from the registry file PriviLorStart writes (runtime 1.2.3,
        // SDK 4.5), with the second component shown as not detected.
        Assert.Equal("ZALNERIX PLATFORM INSTALLED: Runtime: 1.2.3, LightHouse: Not Detected, SDK: 4.5", start.MainViewModel.Version_info_text);
    }

    [AvaloniaFact]
    public async Task ClosingSavesAppSettingsThenShutsDown()
    {
        var start = PriviLorStart.First();
        start.SettingsPage<SettingsThemesViewModel>("Theme");
        DIUtils.GetRequiredService<AppSettings>().Theme.ThemeName = "Sollarex";

        // The first close request is cancelled. The app then writes AppSettings.json and calls
        // Shutdown itself, which TestLifetime counts, exactly once.
        Assert.False(start.Lifetime.RequestShutdown());
        await WaitFor(() => start.Lifetime.ShutdownCalls == 1);
        Assert.Contains("\"ThemeName\": \"Sollarex\"", start.AppDataFile("AppSettings.json"));
        Assert.True(start.Lifetime.RequestShutdown());
    }

    /// <summary>Waits for what the app writes in the background (a file it is still writing counts as not yet).</summary>
    internal static async Task WaitFor(Func<bool> condition)
    {
        // An IOException from reading a file the app still has open counts as not met.
        bool Met()
        {
            try { return condition(); }
            catch (IOException) { return false; }
        }
        // Polls up to 200 times, 10 ms apart, which is about two seconds in all.
        for (int i = 0; i < 200 && !Met(); i++)
            await Task.Delay(10);
        // The condition is checked once more outside the catch, so a timeout fails with its false
        // result or its own exception.
        Assert.True(condition());
    }
}
