namespace PriviLor.Models;

public interface IRegistryService
{
    /// <summary>
    /// By string name, returns the value of a string value in the Registry.
    /// </summary>
    string? GetValue(string keyPath, string valueName);

    /// <summary>
    /// By specifying the type, return a value in the Registry.
    /// </summary>
    T? GetValue<T>(string keyPath, string valueName);

    /// <summary>
    /// Returns bool value indicating whether the specified registry key exists.
    /// </summary>
    bool KeyExists(string keyPath);

    /// <summary>
    /// Returns bool value indicating if the registry key has the specified value.
    /// </summary>
    bool ValueExists(string keyPath, string valueName);
}
