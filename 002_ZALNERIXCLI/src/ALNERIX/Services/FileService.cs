/*
 * Wraps file-system operations for the CLI. Each operation reports its outcome on the console
 * through Theme and returns a text result starting with "Success:" or "Error:". Exceptions from
 * the underlying calls are caught and turned into such error strings instead of propagating.
 * PathNeedsQuotes surrounds a path holding whitespace with double quotes.
 */
using System;
using System.IO;
using ALNERIX.Interfaces;

namespace ALNERIX.Services
{
    public class FileService : IFileService
    {
        /// <summary>
        /// Modifies the caller's variable through ref. A path containing a space or tab, such as
        /// C:\My Dir, gets surrounding double quotes; other paths are left unchanged.
        /// </summary>
        public void PathNeedsQuotes(ref string path)
        {
            if (path.Contains(" ") || path.Contains("\t"))
            {
                path = "\"" + path + "\"";
            }
        }
        
        public string CreateDirectory(string path)
        {
            // Validation runs in its own try, so an exception from PathUtils.IsValidPath is
            // reported as an invalid path rather than as a creation failure.
            try
            {
                if (!PathUtils.IsValidPath(path))
                {
                    Theme.WriteErrorLine("Error: Invalid path.");
                    return "Error: Invalid path.";
                }
            }
            catch (Exception ex)
            {
                Theme.WriteErrorLine($"Error: {ex.Message}");
                return "Error: Invalid path.";
            }

            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    Theme.WriteLine($"Directory created at: {path}");
                }
                else
                {
                    Theme.WriteWarnLine($"Directory already exists at: {path}");
                }
                // A directory that already exists is only warned about and still counts as
                // success.
                return "Success: Directory created.";
            }
            catch (Exception ex)
            {
                Theme.WriteErrorLine($"Error creating directory: {ex.Message}");
                return $"Error creating directory: {ex.Message}";
            }
        }

        public string DeleteDirectory(string folderPath)
        {
            try
            {
                if (Directory.Exists(folderPath))
                {
                    // The true flag deletes all contents recursively. A missing folder raises no
                    // exception but gives a warning and an error result.
                    Directory.Delete(folderPath, true);
                    Theme.WriteLine($"Folder deleted successfully: {folderPath}");
                    return "Success: Folder deleted.";
                }
                Theme.WriteWarnLine($"Folder does not exist: {folderPath}");
                return "Error: Folder does not exist.";
            }
            catch (Exception ex)
            {
                Theme.WriteErrorLine($"Error deleting folder: {ex.Message}");
                return $"Error deleting folder: {ex.Message}";
            }
        }

        public string DeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                    Theme.WriteLine($"File deleted successfully: {filePath}");
                    return "Success: File deleted.";
                }
                Theme.WriteWarnLine($"File does not exist: {filePath}");
                return "Error: File does not exist.";
            }
            catch (Exception ex)
            {
                Theme.WriteErrorLine($"Error deleting file: {ex.Message}");
                return $"Error deleting file: {ex.Message}";
            }
        }

        public string MoveFile(string sourceFilePath, string destinationFolderPath, string? destinationFileName, bool overwrite = false)
        {
            try
            {
                if (String.IsNullOrEmpty(destinationFileName))
                {
                    destinationFileName = Path.GetFileName(sourceFilePath);
                }
                // Missing destination folders are created first, so the move does not fail for
                // that reason.
                if (!Directory.Exists(destinationFolderPath))
                {
                    Directory.CreateDirectory(destinationFolderPath);
                }

                var destinationFilePath = Path.Combine(destinationFolderPath, destinationFileName);
                // When the target exists and overwrite is false, the method returns before
                // File.Move. With overwrite true, File.Move replaces the existing file.
                if (File.Exists(destinationFilePath))
                {
                    if (!overwrite)
                    {
                        Theme.WriteWarnLine($"File already exists at the destination and overwrite is set to false: {destinationFilePath}");
                        return "Error: File already exists at the destination and overwrite is set to false.";
                    }
                }

                File.Move(sourceFilePath, destinationFilePath, overwrite);
                Theme.WriteLine($"File moved successfully to: {destinationFilePath}");
                return "Success: File moved.";
            }
            catch (Exception ex)
            {
                Theme.WriteErrorLine($"Error moving file: {ex.Message}");
                return $"Error moving file: {ex.Message}";
            }
        }
    }
}
