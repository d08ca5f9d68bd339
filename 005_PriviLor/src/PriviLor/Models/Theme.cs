namespace PriviLor.Models;

/// <summary>
/// A named theme: one colour palette for the light variant, one for the dark.
/// </summary>
public class Theme
{
    public ThemePalette Light { get; set; } = new();
    public ThemePalette Dark { get; set; } = new();
}

public class ThemePalette
{
    public string Accent { get; set; } = "#FF0078D4";
    public string Region { get; set; } = "#FFFFFFFF";
    public string Background { get; set; } = "#FFF3F3F3";
    public string Foreground { get; set; } = "#FF000000";
}
