using System.Threading.Tasks;
using Avalonia.Platform.Storage;

namespace PriviLor.Models;

public interface IFileIOService
{
    enum FilePaths
    {
        Runtime,
        Utilities,
        ThemesJson,
        HardwarePanelConfigJson
    }

    /// <summary>
    /// Finds the runtime and utilities folders (registry, else the app data folder) and the app's JSON files.
    /// </summary>
    void InitalizePaths();

    string? GetFilePath(FilePaths filePath);

    void SetPath(FilePaths filePath, string path);

    /// <summary>
    /// Reads AppSettings.json, [null] when it is missing or unreadable.
    /// </summary>
    AppSettings? LoadAppSettingsFromFile();

    bool SaveAppSettingsToFile(AppSettings appSettings);

    Task<bool> SaveAppSettingsToFileAsync(AppSettings appSettings);

    Task<IStorageFile?> DoOpenFilePickerAsync(FilePickerOpenOptions options);

    Task<IStorageFile?> DoSaveFilePickerAsync(FilePickerSaveOptions options);

    Task<IStorageFolder?> DoOpenFolderPickerAsync(FolderPickerOpenOptions options);

    string GetRelativePath(string path, string? basePath);

    bool IsPathValid(string? path);
}
