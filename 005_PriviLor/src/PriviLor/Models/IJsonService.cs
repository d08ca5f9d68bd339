using System.Threading.Tasks;

namespace PriviLor.Models;

public interface IJsonService
{
    /// <summary>
    /// Asynchronously serializes an object to a JSON file.
    /// Handles file locking during write operations.
    /// </summary>
    Task<bool> WriteJsonFileAsync<T>(string filePath, T data);

    /// <summary>
    /// Synchronously reads a JSON file and deserializes it into an object or null on failure.
    /// Handles file locking during read operations.
    /// Suggest you use the Async version.
    /// </summary>
    T? ReadJsonFile<T>(string filePath);

    /// <summary>
    /// Synchronously serializes an object to a JSON file.
    /// Handles file locking during write operations.
    /// Suggest you use the Async version.
    /// </summary>
    bool WriteJsonFile<T>(string filePath, T data);

    /// <summary>
    /// Asynchronously reads a JSON file and deserializes it into an object or null on failure.
    /// Handles file locking during read operations.
    /// </summary>
    Task<T?> ReadJsonFileAsync<T>(string filePath);
}
