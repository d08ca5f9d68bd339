/*
 * Resolves the install's folder paths from named values kept under one registry key, whose path
 * comes from app settings. The constructor fills a cache of every known path through FindAllPaths,
 * and ToString reports that cache. GetPathFromReg reads the registry on every call, so a value
 * written by SetPathToReg is seen there at once, but the cache only changes when FindAllPaths runs
 * again. FindPathFromZALNERIXFile looks for a file in a fixed order of places and records in
 * FileFoundStr which place matched.
 */
using System.Text;
using Microsoft.Win32;
using ALNERIX.Interfaces;
using ALNERIX.PackageEnums;

namespace ALNERIX.Services
{

    public class PathsService : IPathsService
    {
        /// <summary>
        /// Every registry read and write goes through this interface, so the service can be given a
        /// different registry implementation.
        /// </summary>
        private readonly IRegistryService _registryService;
        private readonly string _zalnerixRegKeyPath;
        /// <summary>
        /// A snapshot taken by FindAllPaths; an entry holds "not found" when its registry value was
        /// absent at that time.
        /// </summary>
        private readonly Dictionary<ZALNERIX_PATHS, string> _paths;
        
        /// <summary>
        /// Reset to "" at the start of each FindPathFromZALNERIXFile call and set to
        /// "&lt;fileName&gt;=&lt;SOURCE&gt;;" on a hit, so it stays empty when the file was not
        /// found.
        /// </summary>
        public string FileFoundStr {get ; private set;} = "";
        public PathsService(IRegistryService registryService, IAppSettings appSettings)    
        {
            _registryService = registryService;
            _zalnerixRegKeyPath = appSettings.ZALNERIXRegKeyPath;
            _paths = new Dictionary<ZALNERIX_PATHS, string>();
            // The registry is read here, during construction, so ToString has content right away.
            FindAllPaths();
        }

        /// <summary>
        /// Assigning by key overwrites earlier entries, so a repeat call refreshes the snapshot
        /// without adding duplicates; the result is true in every case.
        /// </summary>
        public bool FindAllPaths()
        {
            _paths[ZALNERIX_PATHS.ZALNERIX_APPLICATIONS_PATH] = GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_APPLICATIONS_PATH);
            _paths[ZALNERIX_PATHS.ZALNERIX_INSTALL_PATH] = GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_INSTALL_PATH);
            _paths[ZALNERIX_PATHS.ZALNERIX_LIGHTHOUSE_PATH] = GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_LIGHTHOUSE_PATH);
            _paths[ZALNERIX_PATHS.ZALNERIX_MEDIA_PATH] = GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_MEDIA_PATH);
            _paths[ZALNERIX_PATHS.ZALNERIX_RUNTIME_PATH] = GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_RUNTIME_PATH);
            _paths[ZALNERIX_PATHS.ZALNERIX_SDK_PATH] = GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_SDK_PATH);
            _paths[ZALNERIX_PATHS.ZALNERIX_SHARED_ASSETS_PATH] = GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_SHARED_ASSETS_PATH);
            _paths[ZALNERIX_PATHS.ZALNERIX_UTILITIES_PATH] = GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_UTILITIES_PATH);
            _paths[ZALNERIX_PATHS.ZALNERIX_PACKAGES_PATH] = GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_PACKAGES_PATH);
            _paths[ZALNERIX_PATHS.ZALNERIX_SHORTCUTS_PATH] = GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_SHORTCUTS_PATH);
            return true;
        }
        /// <summary>
        /// One "KEY: value" line per cached entry, in the dictionary's enumeration order.
        /// </summary>
        public override string ToString()
        {
            StringBuilder report = new StringBuilder();
            foreach (var kvp in _paths)
            {
                report.AppendLine($"{kvp.Key}: {kvp.Value}");
            }
            return report.ToString();
        }
        /// <summary>
        /// A missing value gives the literal text "not found" rather than null or an exception;
        /// VAppService and VMediaService compare against that exact string.
        /// </summary>
        public string GetPathFromReg(ZALNERIX_PATHS folderName)
        {
            string value_name = RegistryValueName(folderName);
            
            if (_registryService.ValueExists(_zalnerixRegKeyPath, value_name) == false)
            {
                return "not found";
            }

            return _registryService.GetValue(_zalnerixRegKeyPath, value_name);
        }

        // the registry value a path is kept under, for reading and writing alike
        private static string RegistryValueName(ZALNERIX_PATHS folderName)
        {
            return folderName switch
            {
                ZALNERIX_PATHS.ZALNERIX_APPLICATIONS_PATH => "ZALNERIX_APPLICATIONS_PATH",
                ZALNERIX_PATHS.ZALNERIX_INSTALL_PATH => "ZALNERIX_INSTALL_PATH",
                ZALNERIX_PATHS.ZALNERIX_LIGHTHOUSE_PATH => "ZALNERIX_UTILITIES_PATH",
                ZALNERIX_PATHS.ZALNERIX_MEDIA_PATH => "ZALNERIX_MEDIA_PATH",
                ZALNERIX_PATHS.ZALNERIX_RUNTIME_PATH => "ZALNERIX_RUNTIME_PATH",
                ZALNERIX_PATHS.ZALNERIX_SDK_PATH => "ZALNERIX_SDK_PATH",
                ZALNERIX_PATHS.ZALNERIX_SHARED_ASSETS_PATH => "ZALNERIX_SHARED_ASSETS_PATH",
                ZALNERIX_PATHS.ZALNERIX_UTILITIES_PATH => "ZALNERIX_UTILITIES_PATH",
                ZALNERIX_PATHS.ZALNERIX_PACKAGES_PATH => "ZALNERIX_PACKAGES_PATH",
                ZALNERIX_PATHS.ZALNERIX_SHORTCUTS_PATH => "ZALNERIX_SHORTCUTS_PATH",
                _ => throw new ArgumentOutOfRangeException(nameof(folderName), folderName, null)
            };
        }

        /// <summary>
        /// Search order is the working file name, then the user PATH, then the machine PATH, then
        /// the registered runtime folder; the first hit returns, and "" means no match.
        /// </summary>
        public string FindPathFromZALNERIXFile(string fileName, bool alwaysLookLocalFirst = false)
        {

            string location = "";
            FileFoundStr = "";

            //look in local directory
            if (File.Exists(fileName))
            {
                location = fileName ?? "";
                // With the flag set the result is made absolute, for example "app.ini" in C:\work
                // gives C:\work\app.ini; without it the name is returned exactly as passed.
                if (alwaysLookLocalFirst)
                {
                    location = Path.Combine(Directory.GetCurrentDirectory(), fileName); 
                }
                else
                {
                    location = fileName ?? "";
                }
                FileFoundStr = FileFoundStr + fileName + "=LOCAL;";
                return location;
            }

            //LOOK in the ENVIRONMENT USER VARIABLES...
            if (location == "") {
                // The user-level PATH is split on ';'; when the variable is null the loop runs
                // over an empty array. Each entry is joined to the name with a backslash.
                foreach (string path in Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.User)?.Split(';') ?? Array.Empty<string>())
                {
                    if (File.Exists(path + "\\" + fileName))
                    {
                        location = path + "\\" + fileName; 
                        FileFoundStr = FileFoundStr + fileName +"=USR_PATH_ENV;";
                        return location;
                    }
                }
                
                                //LOOK in the ENVIRONMENT SYSTEM VARIABLES...
                    foreach (string path in Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.Machine)?.Split(';') ?? Array.Empty<string>())
                    {
                        if (File.Exists(path + "\\" + fileName))
                        {
                            location = path + "\\" +fileName; 
                            FileFoundStr = FileFoundStr + fileName +"=SYS_PATH_ENV;";
                            return location;
                        }
                    }
            }

            //LOOK IN USER REG SETTINGS FILE LOCATIONS...
            if (location == "")
            {
                    // When the runtime path is unset, GetPathFromReg gives "not found". The
                    // candidate then becomes the relative path "not found\<fileName>", which is
                    // checked against the current directory.
                    string? register_location = Path.Combine(GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_RUNTIME_PATH), fileName);
                    if (File.Exists(register_location)) {
                        FileFoundStr = FileFoundStr + fileName + "=REG_USR_RT;";
                        location = register_location;
                        return location;
                    }
            }
            return location;


        }

        /// <summary>
        /// Writes under the same value name that GetPathFromReg reads. An invalid path throws
        /// ArgumentException. The cache is not refreshed, and the method returns 0 after any write
        /// that did not throw.
        /// </summary>
        public int SetPathToReg(ZALNERIX_PATHS field, string path)
        {
            //check path is a valid path
            if (!PathUtils.IsValidPath(path))
            {
                throw new ArgumentException("Invalid path specified.");
            }

            // Guarantees a trailing separator, for example C:\Apps becomes C:\Apps\, so every
            // stored folder has the same shape.
            if (!Path.EndsInDirectorySeparator(path))
            {
                path += Path.DirectorySeparatorChar;
            }

            _registryService.SetValue(_zalnerixRegKeyPath, RegistryValueName(field), path);

            return 0;
        }

    }
}
