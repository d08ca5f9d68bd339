using Avalonia.Media;
using Avalonia.Themes.Fluent;

namespace PriviLor.Models;

public static class ThemeConverter
{
    /// <summary>
    /// Fluent palette of a theme palette; transparency (0-255) is the alpha of the window's background colours.
    /// </summary>
    public static ColorPaletteResources ToColorPaletteResources(ThemePalette palette, int transparency)
    {
        return new ColorPaletteResources
        {
            Accent = Color.Parse(palette.Accent),
            RegionColor = WithAlpha(Color.Parse(palette.Region), transparency),
            AltHigh = WithAlpha(Color.Parse(palette.Background), transparency),
            BaseHigh = Color.Parse(palette.Foreground)
        };
    }

    private static Color WithAlpha(Color color, int alpha) => new Color((byte)System.Math.Clamp(alpha, 0, 255), color.R, color.G, color.B);
}
