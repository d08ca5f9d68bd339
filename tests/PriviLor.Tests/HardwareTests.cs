/*
 * Tests of the hardware settings pages and of the LedHost.ini and profile files behind them.
 * Headless tests drive the Hardware and Hardware Advanced view models through their commands and
 * answer file pickers through Pickers. They check the ini, PanelProfiles.json, footer messages and
 * the shared HardwareSettings and PanelConfigContainer services. Plain facts check
 * HardwareSettingsService and the settings DTOs directly: module copying, an ini round trip under
 * several cultures, and threshold-to-step mapping.
 */
using System.Globalization;
using System.Reactive.Linq;
using Avalonia.Headless.XUnit;
using PriviLor.Models;
using PriviLor.Models.Services;
using PriviLor.ViewModels;
using Xunit;
using ZALNERIX_Common.DTOs;
using static PriviLor.Tests.AppTests;

namespace PriviLor.Tests;

public class HardwareTests
{
    [AvaloniaFact]
    public void HardwarePageAppliesRestoresAndDefaults()
    {
        var start = PriviLorStart.First();
        var page = start.SettingsPage<SettingsHardwareViewModel>("Hardware");
        // A first start shows profile VX2 with dither step 7, which the last test maps to dithresh
        // 64, and gamma step 11.
        Assert.Equal(("VX2", 7, 11), (page.CurrentProfile, page.DitherThresholdValue, page.GammaThresholdValue));

        (page.SelectedDitherMode, page.DitherThresholdValue, page.EnableBorderValue, page.GammaThresholdValue) = ("Ordered", 9, false, 13);
        // Save writes each step as its table value: dither step 9 becomes dithresh=96 and gamma
        // step 13 becomes gammapow=2.4. Ordered is written as dithmode=1, and a cleared border as
        // drawbord=0.
        page.SaveSettingsCommand!.Execute().Subscribe();
        var ini = File.ReadAllText(start.LedHostIni);
        foreach (var line in new[] { "dithmode=1;", "dithresh=96;", "drawbord=0;", "gammapow=2.4;", "model=VX2;" })
            Assert.Contains(line, ini);

        // Default changes the page and the shared HardwareSettings at once (dithresh back to 64)
        // but not the ini, so Load below still finds the saved values.
        page.DefaultSettingsCommand!.Execute().Subscribe();
        Assert.Equal(("Error_Diffusion", 7, true, 11), (page.SelectedDitherMode, page.DitherThresholdValue, page.EnableBorderValue, page.GammaThresholdValue));
        Assert.Equal(64, DIUtils.GetRequiredService<HardwareSettings>().SoftwareSettings.dithresh);

        page.LoadSettingsCommand!.Execute().Subscribe();
        Assert.Equal(("Ordered", 9, false, 13), (page.SelectedDitherMode, page.DitherThresholdValue, page.EnableBorderValue, page.GammaThresholdValue));
        // A restart reads the same ini, so dithresh 96 survives it.
        start.Start();
        Assert.Equal(96, DIUtils.GetRequiredService<HardwareSettings>().SoftwareSettings.dithresh);
    }

    [AvaloniaFact]
    public async Task AdvancedPageAppliesTheChosenProfileAndFiles()
    {
        // Two profiles are written before the start: VX2 with xsiz 64 and VX3 with xsiz 128.
        var start = new PriviLorStart().WriteProfiles("VX2", "VX3").Start();
        var page = start.AdvancedPage(out var pickers);
        Assert.Equal(new[] { "VX2", "VX3" }, page.InstalledProfiles);
        // Choosing a profile changes only the selection. The current profile stays VX2 until Save.
        page.SelectedInstalledProfile = "VX3";
        Assert.Contains("Model: VX3", page.SelectedProfileToString);
        Assert.Contains("Model: VX2", page.CurrentProfileToString);

        page.NewPathString = @"C:\Media\cube.obj";
        await page.AddPathByStringCommand.Execute();
        // A path of only whitespace is not added, as the expected list below shows.
        page.NewPathString = " ";
        await page.AddPathByStringCommand.Execute();
        // With relative paths on, a file under the runtime folder is stored relative to it, as
        // media/a.stl. A picked folder is stored as its path joined with *.*.
        page.UseRelativePaths = true;
        pickers.Picked = Path.Combine(start.Runtime, "media", "a.stl");
        await page.AddPathByFileCommand.Execute();
        page.UseRelativePaths = false;
        pickers.Picked = Path.Combine(start.Root, "more");
        await page.AddPathByFolderCommand.Execute();
        Assert.Equal(new[] { @"C:\Media\cube.obj", Path.Combine("media", "a.stl"), Path.Join(start.Root, "more", "*.*") }, page.CurrentlyAddedFiles);

        // Each added file becomes its own addfiles line, and xsiz=128 comes from the chosen VX3
        // profile.
        page.SaveSettingsCommand!.Execute().Subscribe();
        var ini = File.ReadAllText(start.LedHostIni);
        foreach (var line in new[] { "model=VX3;", "xsiz=128;", @"addfiles=C:\Media\cube.obj", "addfiles=" + Path.Combine("media", "a.stl") })
            Assert.Contains(line, ini);
        page.ClearAllPathsCommand.Execute().Subscribe();
        Assert.Empty(page.CurrentlyAddedFiles);
        // With the list cleared, Save writes no addfiles line at all. The selection, the current
        // profile and the profile list are unchanged.
        page.SaveSettingsCommand!.Execute().Subscribe();
        Assert.DoesNotContain("addfiles=", File.ReadAllText(start.LedHostIni));
        Assert.Equal("VX3", page.SelectedInstalledProfile);
        Assert.Contains("Model: VX3", page.CurrentProfileToString);
        Assert.Equal(new[] { "VX2", "VX3" }, DIUtils.GetRequiredService<PanelConfigContainer>().PanelConfigList.Select(p => p.model));
    }

    [AvaloniaFact]
    public async Task AFileThatCannotBeMadeRelativeToTheRuntimeFolderIsReported()
    {
        var start = new PriviLorStart();
        var registry = Path.Combine(start.Root, "registry.json");
        // Empties the runtime path in the registry file by exact text replacement, so a relative
        // path has no folder to be made relative to.
        File.WriteAllText(registry, File.ReadAllText(registry).Replace($"\"ZALNERIX_RUNTIME_PATH\": \"{start.Runtime}\"", "\"ZALNERIX_RUNTIME_PATH\": \"\""));
        var page = start.Start().AdvancedPage(out var pickers);
        page.UseRelativePaths = true;
        pickers.Picked = Path.Combine(start.Root, "a.stl");

        await page.AddPathByFileCommand.Execute();
        // The failure is reported in the footer, and the command still completes.
        Assert.StartsWith("File could not be added: ", start.MainViewModel.FooterMessageText);
    }

    [AvaloniaFact]
    public async Task LedHostIniIsImportedAndExported()
    {
        var start = new PriviLorStart().WriteProfiles("VX2", "VX3").Start();
        var page = start.AdvancedPage(out var pickers);
        page.SelectedInstalledProfile = "VX3";
        var imported = Path.Combine(start.Root, "import.ini");
        // The imported ini has a tab and a // note after one value, plus an addfiles wildcard. The
        // value must still read as 128, and the wildcard must be kept.
        File.WriteAllText(imported, "[LEDHOST]\nmodel=VX2;\ndithresh=128;\t\t//density\naddfiles=C:\\Media\\*.*\n");

        // A missing file is reported in the footer with its full path.
        pickers.Picked = Path.Combine(start.Root, "missing.ini");
        await page.ImportLedHostCommand.Execute();
        Assert.Equal($"Hardware Settings could not be imported: {pickers.Picked}", start.MainViewModel.FooterMessageText);
        pickers.Picked = imported;
        await page.ImportLedHostCommand.Execute();
        Assert.Equal(128, DIUtils.GetRequiredService<HardwareSettings>().SoftwareSettings.dithresh);
        Assert.Equal(new[] { @"C:\Media\*.*" }, page.CurrentlyAddedFiles);

        // Importing does not change the profile list. Saving with VX2 selected writes model=VX2
        // together with the imported dithresh.
        page.SelectedInstalledProfile = "VX2";
        page.SaveSettingsCommand!.Execute().Subscribe();
        Assert.Contains("dithresh=128;", File.ReadAllText(start.LedHostIni));
        Assert.Contains("model=VX2;", File.ReadAllText(start.LedHostIni));
        Assert.Equal(new[] { "VX2", "VX3" }, DIUtils.GetRequiredService<PanelConfigContainer>().PanelConfigList.Select(p => p.model));

        pickers.Picked = Path.Combine(start.Root, "export.ini");
        await page.ExportLedHostCommand.Execute();
        // A separate service instance reads the exported file back, which shows the export holds
        // the model, threshold and file list by itself.
        var exported = new HardwareSettingsService(new JsonService()).ReadHardwareSettingsIni(pickers.Picked);
        Assert.Equal(("VX2", 128), (exported.CurrentPanelConfig.model, exported.SoftwareSettings.dithresh));
        Assert.Equal(new[] { @"C:\Media\*.*" }, exported.AddFiles);

        // A folder that does not exist makes the export fail with a footer message.
        pickers.Picked = Path.Combine(start.Root, "none", "export.ini");
        await page.ExportLedHostCommand.Execute();
        Assert.Equal($"Hardware Settings could not be exported: {pickers.Picked}", start.MainViewModel.FooterMessageText);
    }

    [AvaloniaFact]
    public async Task PanelProfilesAreImportedSavedAndExported()
    {
        var start = PriviLorStart.First();
        var page = start.AdvancedPage(out var pickers);
        // This second start is never run; it only supplies a PanelProfiles.json holding VX7 and
        // VX9 to import.
        var other = new PriviLorStart();
        other.WriteProfiles("VX7", "VX9");

        pickers.Picked = Path.Combine(start.Root, "missing.json");
        await page.ImportProfilesCommand.Execute();
        Assert.Equal($"Profiles could not be imported: {pickers.Picked}", start.MainViewModel.FooterMessageText);
        pickers.Picked = Path.Combine(other.AppData, "PanelProfiles.json");
        await page.ImportProfilesCommand.Execute();
        Assert.Equal(new[] { "VX7", "VX9" }, page.InstalledProfiles);

        page.SaveSettingsCommand!.Execute().Subscribe();
        // Save writes PanelProfiles.json in the background, so both it and the export are polled.
        await WaitFor(() => start.AppDataFile("PanelProfiles.json").Contains("VX9"));
        pickers.Picked = Path.Combine(start.Root, "Profiles.json");
        await page.ExportProfilesCommand.Execute();
        await WaitFor(() => File.Exists(pickers.Picked) && File.ReadAllText(pickers.Picked).Contains("VX9"));
        pickers.Picked = Path.Combine(start.Root, "none", "Profiles.json");
        await page.ExportProfilesCommand.Execute();
        Assert.Equal($"Profiles could not be exported: {pickers.Picked}", start.MainViewModel.FooterMessageText);
        pickers.Picked = Path.Combine(start.Root, "empty.json");
        // A file with an empty profile list is refused as well.
        File.WriteAllText(pickers.Picked, """{ "PanelConfigList": [] }""");
        await page.ImportProfilesCommand.Execute();
        Assert.StartsWith("Profiles could not be imported: ", start.MainViewModel.FooterMessageText);
        // The restart shows VX7 and VX9, so the refused empty import did not replace what Save
        // wrote.
        start.Start();
        Assert.Equal(new[] { "VX7", "VX9" }, DIUtils.GetRequiredService<PanelConfigContainer>().PanelConfigList.Select(p => p.model));
    }

    [AvaloniaFact]
    public async Task LaunchStartsLedHostFromTheUtilitiesFolderOrSaysItCannot()
    {
        var start = PriviLorStart.First();
        var page = start.AdvancedPage(out _);
        // Save runs first so that LedHost.ini exists in the runtime folder, which the registry
        // also gives as the utilities path.
        page.SaveSettingsCommand!.Execute().Subscribe();
        var ledHost = Path.Combine(start.Runtime, "LedHost.exe");
        File.Copy(Path.Combine(AppContext.BaseDirectory, "LedHost.exe"), ledHost);

        await page.LaunchLedHostCommand.Execute();
        var log = File.ReadAllText(Path.Combine(start.Root, "LastRun.log"));
        // LastRun.log records the start in the runtime folder and the model line from the saved
        // ini.
        Assert.Contains($"LedHost stand-in started in {start.Runtime}", log);
        Assert.Contains("model=VX2;", log);

        File.Delete(ledHost);
        await page.LaunchLedHostCommand.Execute();
        // Without the executable, the launch failure is reported with the executable's path.
        Assert.Equal($"LedHost could not be started: {ledHost}", start.MainViewModel.FooterMessageText);
    }

    [Fact]
    public void ACopiedPanelProfileKeepsModulesOfItsOwn()
    {
        var profile = new PanelConfigSettings();
        profile.modules.Add(new Module(0, 0, 128, 64, 90, 1));
        var current = new HardwareSettings();
        // UpdateSettings must copy each module, so changing the source afterwards leaves the
        // current config's module at x0 0.
        current.CurrentPanelConfig.UpdateSettings(profile);

        profile.modules[0].x0 = 64;
        Assert.Equal(0, current.CurrentPanelConfig.modules[0].x0);
    }

    [Theory]
    [InlineData("en-US")]
    [InlineData("de-DE")]
    [InlineData("sv-SE")]
    public void LedHostIniReadsBackEveryValueItWrote(string culture)
    {
        var written = new HardwareSettings { AddFiles = { @"C:\Media\*.*", "cube.obj" } };
        written.CurrentPanelConfig.UpdateSettings(new PanelConfigSettings { model = "VX3", config = 2, offaxdist = -7.5f, xsiz = 256, ysiz = 64, ft_presc = 4, minrpm = 200, defrpm = 700, maxrpm = 1200 });
        written.CurrentPanelConfig.modules.Add(new Module(0, 0, 128, 64, 90, 1));
        written.CurrentPanelConfig.modules.Add(new Module(128, 0, 128, 64, 270, 0));
        written.GeneralHardwareSettings.comtyp = 1;
        written.GeneralHardwareSettings.timerscale = 0.95f;
        // The float values are included so the round trip covers cultures that write a comma as
        // the decimal separator.
        written.SoftwareSettings = new SoftwareSettings { dithmode = 1, dithresh = 96, gammapow = 2.2f, drawbord = 0, rotoffs = 15 };
        var service = new HardwareSettingsService(new JsonService());
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "LedHost.ini");
        var current = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            Assert.True(service.WriteHardwareSettingsIni(path, written));
            var read = service.ReadHardwareSettingsIni(path);
            // strict: true also fails when the read object has members the written one lacks.
            Assert.Equivalent(written.CurrentPanelConfig, read.CurrentPanelConfig, strict: true);
            Assert.Equivalent(written.GeneralHardwareSettings, read.GeneralHardwareSettings, strict: true);
            Assert.Equivalent(written.SoftwareSettings, read.SoftwareSettings, strict: true);
            Assert.Equal(written.AddFiles, read.AddFiles);
        }
        finally
        {
            // The culture is restored in finally, so the following tests run under the original
            // culture.
            CultureInfo.CurrentCulture = current;
        }
    }

    [Theory]
    [InlineData(64, 2.0f, 7, 11)]
    [InlineData(8, 0.9f, 0, 0)]
    [InlineData(70, 2.05f, 7, 11)]
    [InlineData(1000, 9f, 15, 16)]
    public void HardwarePageStepsAreTheNearestTableValues(int dithresh, float gammapow, int ditherIndex, int gammaIndex)
    {
        var user = new SoftwareSettings { dithresh = dithresh, gammapow = gammapow, rotoffs = 15, logfile = "x.log" }.ToUserHardwareSettings();
        // The step is the nearest table entry. 70 lands on the same step 7 as 64, and 2.05 on the
        // same step 11 as 2.0. 8 and 0.9 give steps 0 and 0, and 1000 and 9 give steps 15 and 16.
        Assert.Equal((ditherIndex, gammaIndex), (user.ditherThresholdIndex, user.gammaThresholdIndex));
        var back = user.ToSoftwareSettings();
        // Converting back uses the table value at each step, not the original number, and carries
        // rotoffs and logfile over unchanged.
        Assert.Equal((ThresholdTables.DitherThresholdTable[ditherIndex], ThresholdTables.GammaThresholdTable[gammaIndex], 15, "x.log"), (back.dithresh, back.gammapow, back.rotoffs, back.logfile));
    }
}
