/*
 * Wraps the Windows registry for key paths written as "ROOT\sub\key". The constructor throws on
 * any other OS, so no method runs there. SetValue and ValueExists split the path at its first
 * backslash and map the root name through GetBaseKey, while GetValue passes the whole path to
 * Registry.GetValue.
 */
using System;
using Microsoft.Win32;
using ALNERIX.Interfaces;
using System.Runtime.InteropServices;

namespace ALNERIX.Services
{
    public class RegistryService : IRegistryService
    {
        public RegistryService()
        {
            // Safety check for operating system at the class level
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                throw new PlatformNotSupportedException("Registry operations are only supported on Windows.");
            }
        }

        public string GetValue(string key, string valueName)
        {
            // Registry.GetValue expects a full root name such as HKEY_CURRENT_USER, so the short
            // forms accepted by GetBaseKey do not apply here. A missing value gives null, which
            // the interpolation turns into "".
            object? result = Registry.GetValue(key, valueName, null);
            return $"{result}";
        }

        public int SetValue(string key, string valueName, object value)
        {
            // The split gives at most two parts, so "HKCU\Software\X" becomes "HKCU" and
            // "Software\X"; a path without a backslash is rejected.
            string[] keyParts = key.Split(new[] { '\\' }, 2);
            if (keyParts.Length < 2)
            {
                throw new ArgumentException("Invalid key path specified.");
            }

            string rootKeyName = keyParts[0];
            string subKeyName = keyParts[1];

            // The subkey is opened writable and is not created when missing, so an absent key
            // raises RegistryEntryNotFoundException. The registry kind is taken from the value's
            // runtime type.
            using (RegistryKey? subKey = GetBaseKey(rootKeyName).OpenSubKey(subKeyName, true))
            {
                if (subKey == null)
                {
                    throw new RegistryEntryNotFoundException($"Registry key '{key}' not found.");
                }
                subKey.SetValue(valueName, value);
            }

            // Any failure surfaces as an exception, so 0 is the only return value.
            return 0; // Assuming success
        }

        public bool ValueExists(string key, string valueName)
        {
            string[] keyParts = key.Split(new[] { '\\' }, 2);
            if (keyParts.Length < 2)
            {
                throw new ArgumentException("Invalid key path specified.");
            }

            string rootKeyName = keyParts[0];
            string subKeyName = keyParts[1];

            using (RegistryKey? subKey = GetBaseKey(rootKeyName).OpenSubKey(subKeyName))
            {
                // A missing key or a missing value gives false; a value of any type gives true.
                return subKey?.GetValue(valueName) != null;
            }
        }

        private RegistryKey GetBaseKey(string keyName)
        {
            // The ToUpper call makes the match case-insensitive, and both long and short root
            // names are accepted.
            switch (keyName.ToUpper())
            {
                case "HKEY_LOCAL_MACHINE":
                case "HKLM":
                    return Registry.LocalMachine;
                case "HKCU":
                case "HKEY_CURRENT_USER":
                    return Registry.CurrentUser;
                case "HKCR":
                case "HKEY_CLASSES_ROOT":
                    return Registry.ClassesRoot;
                case "HKEY_USERS":
                case "HKU":
                    return Registry.Users;
                case "HKCC":
                case "HKEY_CURRENT_CONFIG":
                    return Registry.CurrentConfig;
                default:
                    throw new ArgumentException("Invalid root key specified.");
            }
        }
    }

    /// <summary>
    /// Thrown by SetValue when the target subkey does not exist.
    /// </summary>
    public class RegistryEntryNotFoundException : Exception
    {
        public RegistryEntryNotFoundException(string message) : base(message) { }
    }
}
