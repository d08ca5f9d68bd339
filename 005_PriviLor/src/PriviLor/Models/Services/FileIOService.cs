/*
 * Keeps the app's file locations and hands settings reads and writes to the injected JSON service
 * and the pickers to the main window's storage provider. InitalizePaths must run first: before it,
 * GetFilePath returns null for every key and AppSettings.json is resolved against the working
 * directory. It makes a PriviLor folder in roaming application data, puts the JSON files there,
 * and uses it for the runtime and utilities folders when the registry lacks them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using PriviLor.Views;

namespace PriviLor.Models.Services;

public class FileIOService : IFileIOService
{
    /// <summary>
    /// Registry key under the current user that may hold the runtime and utilities folder values.
    /// </summary>
    private const string ZALNERIXRegKeyPath = @"HKEY_CURRENT_USER\Software\Sollarex\ZALNERIX";
    private readonly IJsonService _jsonService;
    private readonly Dictionary<IFileIOService.FilePaths, string> _paths = new();
    private string _appSettingsPath = "AppSettings.json";

    public FileIOService(IJsonService jsonService)
    {
        _jsonService = jsonService;
    }

    public void InitalizePaths()
    {
        string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "PriviLor");
        Directory.CreateDirectory(appDataPath);
        var registry = DIUtils.GetRequiredService<IRegistryService>();
        _paths[IFileIOService.FilePaths.Runtime] = registry.GetValue(ZALNERIXRegKeyPath, "ZALNERIX_RUNTIME_PATH") ?? appDataPath;
        _paths[IFileIOService.FilePaths.Utilities] = registry.GetValue(ZALNERIXRegKeyPath, "ZALNERIX_UTILITIES_PATH") ?? appDataPath;
        _paths[IFileIOService.FilePaths.ThemesJson] = Path.Combine(appDataPath, "Themes.json");
        _paths[IFileIOService.FilePaths.HardwarePanelConfigJson] = Path.Combine(appDataPath, "PanelProfiles.json");
        _appSettingsPath = Path.Combine(appDataPath, "AppSettings.json");
    }

    public string? GetFilePath(IFileIOService.FilePaths filePath) => _paths.GetValueOrDefault(filePath);

    public void SetPath(IFileIOService.FilePaths filePath, string path) => _paths[filePath] = path;

    public AppSettings? LoadAppSettingsFromFile() => _jsonService.ReadJsonFile<AppSettings>(_appSettingsPath);

    public bool SaveAppSettingsToFile(AppSettings appSettings) => _jsonService.WriteJsonFile(_appSettingsPath, appSettings);

    public Task<bool> SaveAppSettingsToFileAsync(AppSettings appSettings) => _jsonService.WriteJsonFileAsync(_appSettingsPath, appSettings);

    /// <summary>
    /// Resolved on each use, so the main window must be registered before a picker opens, or
    /// GetRequiredService throws.
    /// </summary>
    private static IStorageProvider StorageProvider => DIUtils.GetRequiredService<MainWindow>().StorageProvider;

    /// <summary>
    /// The picker yields a list; only the first choice is kept, null when nothing is chosen.
    /// </summary>
    public async Task<IStorageFile?> DoOpenFilePickerAsync(FilePickerOpenOptions options) =>
        (await StorageProvider.OpenFilePickerAsync(options)).FirstOrDefault();

    public Task<IStorageFile?> DoSaveFilePickerAsync(FilePickerSaveOptions options) => StorageProvider.SaveFilePickerAsync(options);

    public async Task<IStorageFolder?> DoOpenFolderPickerAsync(FolderPickerOpenOptions options) =>
        (await StorageProvider.OpenFolderPickerAsync(options)).FirstOrDefault();

    /// <summary>
    /// With no base the path comes back unchanged; path C:\a\b\c.json with base C:\a gives
    /// b\c.json.
    /// </summary>
    public string GetRelativePath(string path, string? basePath) => basePath == null ? path : Path.GetRelativePath(basePath, path);

    public bool IsPathValid(string? path) => !string.IsNullOrWhiteSpace(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0;
}
