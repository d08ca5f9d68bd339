/*
 * Writes console text in colors chosen by role keys such as "heading", "warning" or "mark".
 * SetTheme swaps the shared static role-to-color map and background color. Every public Write
 * method then passes its role to one of two private helpers, which look the color up through
 * GetColor, set the console foreground and background, write, and restore the console's previous
 * colors. Each write returns the message it printed, or an empty string for null.
 */
using ZALNERIX_Common;
using System;
using System.Collections.Generic;

namespace ALNERIX;
/// <summary>
/// Provides methods for writing messages in different colors.
/// </summary>
public static class Theme
{
    /// <summary>
    /// Fallback map used before any SetTheme call and for unknown theme names. It has no "mark"
    /// key, so while it is active mark text shows in White through GetColor's fallback.
    /// </summary>
    private static readonly Dictionary<string, ConsoleColor> _defaultThemeColors = new()
    {
        { "heading", ConsoleColor.Cyan },
        { "sub", ConsoleColor.Blue },
        { "main", ConsoleColor.White },
        { "warning", ConsoleColor.Yellow },
        { "error", ConsoleColor.Red },
        { "background", ConsoleColor.Black }
    };

    /// <summary>
    /// Current role-to-color map read by GetColor; it starts as a copy of the fallback map and is
    /// replaced whole by SetTheme.
    /// </summary>
    private static Dictionary<string, ConsoleColor> _themeColors = new(_defaultThemeColors);
    /// <summary>
    /// Background applied on every write, kept apart from the map but always updated together with
    /// it in SetTheme.
    /// </summary>
    private static ConsoleColor _backgroundColor = _defaultThemeColors["background"];

    /// <summary>
    /// Sets the current color theme.
    /// </summary>
    public static void SetTheme(string theme)
    {
        // The table is rebuilt on every call, so the selected map is a fresh object not shared
        // with any earlier selection. The "default" entry here is not the fallback map: it uses
        // DarkGreen headings and Gray main text.
        var themes = new Dictionary<string, Dictionary<string, ConsoleColor>>
        {
            { "default", new Dictionary<string, ConsoleColor>
                {
                    { "heading", ConsoleColor.DarkGreen },
                    { "sub", ConsoleColor.DarkCyan },
                    { "main", ConsoleColor.Gray },
                    { "mark", ConsoleColor.White },
                    { "warning", ConsoleColor.DarkYellow },
                    { "error", ConsoleColor.Red },
                    { "background", ConsoleColor.Black }
                }
            },
            { "light", new Dictionary<string, ConsoleColor>
                {
                    { "heading", ConsoleColor.DarkBlue },
                    { "sub", ConsoleColor.Gray },
                    { "main", ConsoleColor.Black },
                    { "mark", ConsoleColor.DarkMagenta },
                    { "warning", ConsoleColor.Yellow },
                    { "error", ConsoleColor.Red },
                    { "background", ConsoleColor.White }
                }
            },
            { "dark", new Dictionary<string, ConsoleColor>
                {
                    { "heading", ConsoleColor.Cyan },
                    { "sub", ConsoleColor.Blue },
                    { "main", ConsoleColor.White },
                    { "mark", ConsoleColor.White },
                    { "warning", ConsoleColor.Yellow },
                    { "error", ConsoleColor.Red },
                    { "background", ConsoleColor.Black }
                }
            },
            { "solarized", new Dictionary<string, ConsoleColor>
                {
                    { "heading", ConsoleColor.DarkYellow },
                    { "sub", ConsoleColor.DarkGreen },
                    { "main", ConsoleColor.DarkGray },
                    { "mark", ConsoleColor.White },
                    { "warning", ConsoleColor.Yellow },
                    { "error", ConsoleColor.Red },
                    { "background", ConsoleColor.DarkBlue }
                }
            },
            { "highcontrast", new Dictionary<string, ConsoleColor>
                {
                    { "heading", ConsoleColor.White },
                    { "sub", ConsoleColor.Yellow },
                    { "main", ConsoleColor.White },
                    { "mark", ConsoleColor.White },
                    { "warning", ConsoleColor.Magenta },
                    { "error", ConsoleColor.Red },
                    { "background", ConsoleColor.Black }
                }
            }
        };

        // Matching ignores case, so "Dark" selects the dark map; theme must not be null. Any other
        // name, e.g. "blue", restores a copy of the fallback map and its black background.
        if (themes.TryGetValue(theme.ToLower(), out var colors))
        {
            _themeColors = colors;
            _backgroundColor = colors["background"];
        }
        else
        {
            _themeColors = new Dictionary<string, ConsoleColor>(_defaultThemeColors);
            _backgroundColor = _defaultThemeColors["background"];
        }
    }

    public static ConsoleColor GetColor(string key)
    {
        // A key absent from the current map gives White, e.g. "mark" under the fallback map or any
        // misspelled key.
        return _themeColors.TryGetValue(key, out var color) ? color : ConsoleColor.White;
    }

    public static ConsoleColor GetBackgroundColor()
    {
        return _backgroundColor;
    }

    /// <summary>
    /// Each line-writing wrapper only picks a role key; the color change and restore happen in
    /// WriteLineWithColor.
    /// </summary>
    public static string WriteHeadLine(string message)
    {
        return WriteLineWithColor(message, "heading");
    }

    public static string WriteSubLine(string message)
    {
        return WriteLineWithColor(message, "sub");
    }

    public static string WriteLine(string message = "")
    {
        return WriteLineWithColor(message, "main");
    }

    public static string WriteWarnLine(string message)
    {
        return WriteLineWithColor(message, "warning");
    }

    public static string WriteErrorLine(string message)
    {
        return WriteLineWithColor(message, "error");
    }
    
    public static string WriteMarkLine(string message)
    {
        return WriteLineWithColor(message, "mark");
    }
    
    /// <summary>
    /// The wrappers without a line break go through WriteWithColor, so the cursor stays on the same
    /// line for further output.
    /// </summary>
    public static string WriteMark(string message)
    {
        return WriteWithColor(message, "mark");
    }
    
    public static string WriteHead(string message)
    {
        return WriteWithColor(message, "heading");
    }

    public static string WriteSub(string message)
    {
        return WriteWithColor(message, "sub");
    }

    public static string Write(string message)
    {
        return WriteWithColor(message, "main");
    }

    public static string WriteWarn(string message)
    {
        return WriteWithColor(message, "warning");
    }

    public static string WriteError(string message)
    {
        return WriteWithColor(message, "error");
    }

    private static string WriteLineWithColor(string message, string colorKey)
    {
        // Both colors are saved before the change and put back after writing, so later Console
        // output keeps the colors it had before this call.
        var originalColor = Console.ForegroundColor;
        var originalBackgroundColor = Console.BackgroundColor;
        Console.ForegroundColor = GetColor(colorKey);
        Console.BackgroundColor = GetBackgroundColor();
        Console.WriteLine(message);
        Console.ForegroundColor = originalColor;
        Console.BackgroundColor = originalBackgroundColor;
        // Returns the message as written; null becomes an empty string, while Console.WriteLine
        // printed only a blank line.
        return message ?? string.Empty;
    }

    private static string WriteWithColor(string message, string colorKey)
    {
        // Same save, set, write, restore order as WriteLineWithColor, without a line break.
        var originalColor = Console.ForegroundColor;
        var originalBackgroundColor = Console.BackgroundColor;
        Console.ForegroundColor = GetColor(colorKey);
        Console.BackgroundColor = GetBackgroundColor();
        Console.Write(message);
        Console.ForegroundColor = originalColor;
        Console.BackgroundColor = originalBackgroundColor;
        return message ?? string.Empty;
    }
}
