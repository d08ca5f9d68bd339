/*
 * File and directory operations, most of which return a string result.
 */
namespace ALNERIX.Interfaces {
    public interface IFileService
    {
        /// <summary>
        /// Takes the path by ref, so it can replace the caller's string.
        /// </summary>
        void   PathNeedsQuotes(ref string path);
        string CreateDirectory(string path);
        string DeleteDirectory(string path);
        string MoveFile(string sourceFilePath, string destinationFolderPath, string newFileName, bool overwriteExisting = false);
        string DeleteFile(string path);
    }
}
