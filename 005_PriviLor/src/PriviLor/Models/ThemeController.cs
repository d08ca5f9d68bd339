/*
 * Keeps the app's theme collection and moves it to and from JSON through the IJsonService from
 * DIUtils. Loading only returns what it read and leaves the themes property to the caller. Saving
 * and GetThemeNames both read that property, so it must be set first.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PriviLor.Models;

public class ThemeController
{
    public ThemeCollection? themes { get; set; }

    /// <summary>
    /// Reads the themes file, [null] when it is missing or unreadable.
    /// </summary>
    public ThemeCollection? LoadThemesFromFile(string? path)
    {
        return DIUtils.GetRequiredService<IJsonService>().ReadJsonFile<ThemeCollection>(path ?? "");
    }

    public bool SaveThemes(string? path)
    {
        return DIUtils.GetRequiredService<IJsonService>().WriteJsonFile(path ?? "", themes);
    }

    public ObservableCollection<string> GetThemeNames()
    {
        return new ObservableCollection<string>(themes!.Themes.Keys);
    }

    public static ThemeCollection GetDefaultThemes()
    {
        // The Themes = { [...] = ... } initializer fills the dictionary that ThemeCollection
        // already creates rather than replacing it. Each call returns a new collection with two
        // themes, whose colours are eight-digit #AARRGGBB strings for ThemeConverter to parse.
        return new ThemeCollection
        {
            Themes =
            {
                ["Default"] = new Theme
                {
                    Light = new ThemePalette { Accent = "#FF0078D4", Region = "#FFFFFFFF", Background = "#FFF3F3F3", Foreground = "#FF000000" },
                    Dark = new ThemePalette { Accent = "#FF0078D4", Region = "#FF202020", Background = "#FF2B2B2B", Foreground = "#FFFFFFFF" }
                },
                ["Sollarex"] = new Theme
                {
                    Light = new ThemePalette { Accent = "#FFE07A10", Region = "#FFFFF8EE", Background = "#FFFDEBD3", Foreground = "#FF2A1A05" },
                    Dark = new ThemePalette { Accent = "#FFFF9A2E", Region = "#FF1C1208", Background = "#FF2E1E0C", Foreground = "#FFFFF2E0" }
                }
            }
        };
    }
}

public class ThemeCollection
{
    public Dictionary<string, Theme> Themes { get; set; } = new();
}
