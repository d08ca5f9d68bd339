/*
 * String-based registry access; the version commands call ValueExists before GetValue.
 */
namespace ALNERIX.Interfaces
{
    public interface IRegistryService
    {
        string GetValue(string keyPath, string name);
        int  SetValue(string keyPath, string name, object value);
        bool ValueExists(string keyPath, string name);
    }
}
