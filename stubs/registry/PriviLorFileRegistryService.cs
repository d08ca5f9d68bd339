// Stand-in for the Windows registry behind PriviLor's IRegistryService (used when not on Windows).
using PriviLor.Models;

namespace Stubs.Registry
{
    public class PriviLorFileRegistryService : IRegistryService
    {
        public string? GetValue(string keyPath, string valueName) => FileRegistry.GetValue(keyPath, valueName);

        public T? GetValue<T>(string keyPath, string valueName) =>
            FileRegistry.GetValue(keyPath, valueName) is string value
                ? (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture)
                : default;

        public bool KeyExists(string keyPath) => FileRegistry.KeyExists(keyPath);

        public bool ValueExists(string keyPath, string valueName) => FileRegistry.GetValue(keyPath, valueName) != null;
    }
}
