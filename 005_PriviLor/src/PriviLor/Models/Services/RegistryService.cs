/*
 * Reads Windows registry values and checks for keys and values, taking full key paths that begin
 * with a root key name.
 */
using System;
using System.Globalization;
using System.Runtime.Versioning;
using Microsoft.Win32;

namespace PriviLor.Models.Services;

[SupportedOSPlatform("windows")]
public class RegistryService : IRegistryService
{
    public string? GetValue(string keyPath, string valueName) => Registry.GetValue(keyPath, valueName, null)?.ToString();

    /// <summary>
    /// The stored value is converted to T with invariant culture, so a DWORD can be read as int or
    /// string; a missing value gives default, and an unconvertible one throws.
    /// </summary>
    public T? GetValue<T>(string keyPath, string valueName) =>
        Registry.GetValue(keyPath, valueName, null) is { } value
            ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture)
            : default;

    public bool KeyExists(string keyPath)
    {
        // Splits only at the first backslash, so "HKCU\Software\X" gives the root "HKCU" and the
        // subkey "Software\X"; a bare root passes an empty subkey name.
        string[] keyParts = keyPath.Split('\\', 2);
        using RegistryKey? subKey = GetBaseKey(keyParts[0]).OpenSubKey(keyParts.Length > 1 ? keyParts[1] : "");
        return subKey != null;
    }

    public bool ValueExists(string keyPath, string valueName) => Registry.GetValue(keyPath, valueName, null) != null;

    /// <summary>
    /// Accepts full and short root names in any case; anything else throws.
    /// </summary>
    private static RegistryKey GetBaseKey(string keyName) => keyName.ToUpperInvariant() switch
    {
        "HKEY_LOCAL_MACHINE" or "HKLM" => Registry.LocalMachine,
        "HKEY_CURRENT_USER" or "HKCU" => Registry.CurrentUser,
        "HKEY_CLASSES_ROOT" or "HKCR" => Registry.ClassesRoot,
        "HKEY_USERS" or "HKU" => Registry.Users,
        "HKEY_CURRENT_CONFIG" or "HKCC" => Registry.CurrentConfig,
        _ => throw new ArgumentException("Invalid root key specified.")
    };
}
