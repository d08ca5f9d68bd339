using System.Text.RegularExpressions;

namespace ALNERIX;

public static class FileUtils
{
    /// <summary>
    /// Tries an exclusive read-write open. Any IOException, a missing file included, counts as in
    /// use. Other exceptions such as UnauthorizedAccessException propagate.
    /// </summary>
    public static bool IsFileInUse(string path)
    {
        try
        {
            using var stream = File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            return false;
        }
        catch (IOException)
        {
            return true;
        }
    }

    /// <summary>
    /// Writes a file that a package's metadata asks for. The spec is "file name|content"; in both,
    /// [FullPath] (or {fullpath}) stands for targetDir, and a relative file name is taken from targetDir.
    /// A file name that leads out of targetDir is refused.
    /// </summary>
    public static void WriteFileFromMetaData(string targetDir, string spec)
    {
        // "$" is doubled so that Regex.Replace inserts targetDir literally instead of reading
        // "$1"-style substitutions.
        spec = Regex.Replace(spec, @"\[FullPath\]|\{fullpath\}", targetDir.Replace("$", "$$"), RegexOptions.IgnoreCase);
        // The split is at the first '|' only. For example, "a.txt|x|y" writes "x|y", and a spec
        // without '|' writes an empty file.
        string[] parts = spec.Split('|', 2);
        // Path.Combine keeps a rooted parts[0] as it is, so the check below covers absolute names
        // too.
        string path = Path.Combine(targetDir, parts[0].Trim());
        string relative = Path.GetRelativePath(targetDir, path);
        // "..\x" and "sub\..\..\x" resolve to "..\x", and a name on another drive stays rooted.
        // The separator check keeps "..foo" allowed.
        if (Path.IsPathRooted(relative) || relative == ".." || relative.StartsWith(".." + Path.DirectorySeparatorChar))
        {
            Theme.WriteErrorLine("Not written, as it is outside " + targetDir + ": " + path);
            return;
        }
        File.WriteAllText(path, parts.Length > 1 ? parts[1] : "");
        Theme.WriteLine("Wrote " + path);
    }
}
