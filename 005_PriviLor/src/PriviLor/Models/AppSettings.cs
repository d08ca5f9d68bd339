/*
 * Holds the user settings and their theme; IFileIOService loads and saves objects of this type.
 * The Update methods copy values into the existing instance instead of replacing it, so code
 * holding this object or its Theme sees the change. DefaultTheme copies the theme values of a
 * freshly made instance.
 */
using System.IO;

namespace PriviLor.Models;

public class AppSettings
{
    public ThemeSettings Theme { get; set; } = new ThemeSettings();
    public string LedHostPath { get; set; } = "";
    public bool GetLedHostPathFromRegistry { get; set; } = true;
    public bool ShowAdvancedHardwareSettings { get; set; } = false;
    public bool OveridePanelProfilesDirectory { get; set; } = false;
    public string PanelProfilePath { get; set; } = "";

    /// <summary>
    /// Points LedHostPath at the LedHost.ini in the runtime folder named in the registry.
    /// </summary>
    public void GetLedHostIniFromRegistry()
    {
        // When the runtime path is unknown, only the bare file name is used, giving the relative
        // path "LedHost.ini".
        LedHostPath = Path.Combine(DIUtils.GetRequiredService<IFileIOService>().GetFilePath(IFileIOService.FilePaths.Runtime) ?? "", "LedHost.ini");
    }

    public void UpdateAllAppSettings(AppSettings appSettings)
    {
        UpdateTheme(appSettings);
        LedHostPath = appSettings.LedHostPath;
        GetLedHostPathFromRegistry = appSettings.GetLedHostPathFromRegistry;
        ShowAdvancedHardwareSettings = appSettings.ShowAdvancedHardwareSettings;
        OveridePanelProfilesDirectory = appSettings.OveridePanelProfilesDirectory;
        PanelProfilePath = appSettings.PanelProfilePath;
    }

    public void UpdateTheme(AppSettings appSettings)
    {
        // Copying field by field keeps this Theme the same object.
        Theme.ThemeName = appSettings.Theme.ThemeName;
        Theme.ThemeVariant = appSettings.Theme.ThemeVariant;
        Theme.ThemeTransparency = appSettings.Theme.ThemeTransparency;
    }

    public void DefaultTheme()
    {
        UpdateTheme(new AppSettings());
    }
}

public class ThemeSettings
{
    public string ThemeName { get; set; } = "Default";
    public string ThemeVariant { get; set; } = "Default";
    public int ThemeTransparency { get; set; } = 255;
}
