// Stand-in for the Windows registry (this machine has none): values kept in a JSON file,
// path from the environment variable SOLLAREX_REGISTRY, default ~/.sollarex/registry.json.
// Layout: { "HKEY_CURRENT_USER\\Software\\Sollarex\\ZALNERIX": { "ZALNERIX_RUNTIME_PATH": "/opt/runtime" } }
#nullable enable
using System.Text.Json;

namespace Stubs.Registry
{
    public static class FileRegistry
    {
        public static string FilePath =>
            Environment.GetEnvironmentVariable("SOLLAREX_REGISTRY") is { Length: > 0 } path
                ? path
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".sollarex", "registry.json");

        static Dictionary<string, Dictionary<string, string>> Load()
        {
            var keys = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(FilePath))
                return keys;
            var read = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(FilePath));
            foreach (var (key, values) in read ?? new())
                keys[key] = new Dictionary<string, string>(values, StringComparer.OrdinalIgnoreCase);
            return keys;
        }

        public static bool KeyExists(string keyPath) => Load().ContainsKey(keyPath);

        public static string? GetValue(string keyPath, string name) =>
            Load().TryGetValue(keyPath, out var values) && values.TryGetValue(name, out var value) ? value : null;

        public static void SetValue(string keyPath, string name, object value)
        {
            var keys = Load();
            if (!keys.TryGetValue(keyPath, out var values))
                keys[keyPath] = values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Every value is stored as its invariant-culture string, so a number written here
            // reads back as a string, unlike the Windows registry, which keeps DWORD and other
            // value kinds.
            values[name] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? "";
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath))!);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(keys, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
