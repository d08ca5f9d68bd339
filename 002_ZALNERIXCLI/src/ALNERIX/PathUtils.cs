namespace ALNERIX;

public static class PathUtils
{
    /// <summary>
    /// True when the text can stand for a path on this system (it need not exist).
    /// </summary>
    public static bool IsValidPath(string path)
    {
        if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
        {
            return false;
        }
        try
        {
            Path.GetFullPath(path);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static void DeleteDirectoryIfEmpty(string path, bool testOnly)
    {
        if (!Directory.Exists(path) || Directory.EnumerateFileSystemEntries(path).Any())
        {
            return;
        }
        Theme.WriteLine((testOnly ? "Test: would remove empty directory " : "Removing empty directory ") + path);
        if (!testOnly)
        {
            Directory.Delete(path);
        }
    }
}
