/*
 * Reads and writes JSON files with Newtonsoft.Json, turning any failure into a trace line and a
 * default or false result; the async versions run the same code on the thread pool.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PriviLor.Models.Services;

public class JsonService : IJsonService
{
    public Task<bool> WriteJsonFileAsync<T>(string filePath, T data) => Task.Run(() => WriteJsonFile(filePath, data));

    public Task<T?> ReadJsonFileAsync<T>(string filePath) => Task.Run(() => ReadJsonFile<T>(filePath));

    public T? ReadJsonFile<T>(string filePath)
    {
        try
        {
            // Shared read: a writer holding the file makes this fail instead of reading half a file
            using var reader = new StreamReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read));
            // An empty file or a JSON null also gives default.
            return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
        }
        catch (Exception e)
        {
            Trace.WriteLine($"Error reading {filePath}: {e.Message}");
            return default;
        }
    }

    public bool WriteJsonFile<T>(string filePath, T data)
    {
        try
        {
            // FileMode.Create truncates an existing file, and FileShare.None keeps all other
            // readers and writers out until the write ends.
            using var writer = new StreamWriter(new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None));
            writer.Write(JsonConvert.SerializeObject(data, Formatting.Indented));
            return true;
        }
        catch (Exception e)
        {
            Trace.WriteLine($"Error writing {filePath}: {e.Message}");
            return false;
        }
    }
}
