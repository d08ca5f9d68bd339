// Stand-in for the Windows registry behind the ZALNERIX CLI's IRegistryService (used when not on Windows).
using ALNERIX.Interfaces;

namespace Stubs.Registry
{
    public class CliFileRegistryService : IRegistryService
    {
        public string GetValue(string keyPath, string name) => $"{FileRegistry.GetValue(keyPath, name)}";

        public int SetValue(string keyPath, string name, object value)
        {
            FileRegistry.SetValue(keyPath, name, value);
            return 0;
        }

        public bool ValueExists(string keyPath, string name) => FileRegistry.GetValue(keyPath, name) != null;
    }
}
