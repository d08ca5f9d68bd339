/*
 * Finds and removes installed app packages. The search builds a VApp from each direct subfolder of
 * the registered applications folder through the package details service. It keeps the folders
 * typed as apps that pass an optional filter, keyed by folder path. The filter checks app-specific
 * fields and then hands the shared package fields to the package service. FindFirstInstalledApp
 * stops at the first match. Remove refuses while any file is locked, then deletes the folder and
 * the app's shortcut.
 */
using ALNERIX.DTOs;
using ALNERIX.Interfaces;
using System.Text.Json;
using ALNERIX.PackageEnums;
using System.Text.RegularExpressions;


namespace ALNERIX.Services
{
    public class VAppService : IVAppService
    {
        private IPathsService _pathsService;
        private IPackageDetailsService _packageDetailsService;
        private IFileService _fileService;
        private IPackageService _packageService;
        public VAppService(IPathsService pathsService,IPackageDetailsService packageDetailsService, IPackageService packageService, IFileService fileService)
        {
            _pathsService = pathsService;
            _packageService = packageService;
            _packageDetailsService = packageDetailsService;
            _fileService = fileService;
        }

        /// <summary>
        /// Throws DirectoryNotFoundException when no path is registered; a registered folder that
        /// does not exist gives an empty result. A folder that fails to load is logged and skipped.
        /// Directory.GetDirectories does not guarantee an order, so the single result from onefile
        /// depends on the order it returns.
        /// </summary>
        public Dictionary<string,VApp> SearchInstalledApps(VApp? filter = null, bool onefile=false)
        {
            Dictionary<string, VApp> results = new Dictionary<string, VApp>();
            
            //get the list of app folders...
            string libraryPath = _pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_APPLICATIONS_PATH);
            if (libraryPath == "not found")
            {
                throw new DirectoryNotFoundException("ZALNERIX applications path not found.");
            }
            string[] folders = Directory.Exists(libraryPath) ? Directory.GetDirectories(libraryPath) : [];
            
            foreach(string folder in folders) {

                try {

                VApp thisApp = _packageDetailsService.CreateVAppFromPath(folder);

                if (thisApp.Type != ZALNERIX_PACKAGE_TYPE.PACKAGE_APP)
                    {
                        continue;
                    }
                
                    if (filter != null && !MatchesVAppFilter(thisApp, filter))
                    {
                        continue;
                    }
               
              
                    // Add to the result
                    results.Add(thisApp.Path,thisApp);

                    if (onefile)
                    {
                        return results;
                    }

                }
                catch (Exception ex)
                {
                    Theme.WriteErrorLine($"Error creating VApp from path {folder}: {ex.Message}... not a valid Vapp");
                    
                }
                
                
            }
            return results;
           
        }

        /// <summary>
        /// A filter field must match only when it is set; null fields are ignored.
        /// </summary>
        private bool MatchesVAppFilter(VApp app, VApp filter)
        {
            // Wildcard match on PackageId if it contains '*'
            if ((!string.IsNullOrEmpty(filter.PackageId) && filter.PackageId.Contains("*")))
            {
                // For example, "model*" becomes ^model.*$, which matches "ModelView" with case
                // ignored. A PackageId without '*' is not compared here.
                string pattern = "^" + Regex.Escape(filter.PackageId).Replace("\\*", ".*") + "$";
                if (!Regex.IsMatch(app.PackageId, pattern, RegexOptions.IgnoreCase))
                {
                    return false;
                }
            }
            
            
              // Filter by ValidControls if provided
            if (filter.ValidControls != null)
            {
                // SequenceEqual needs the same elements in the same order, compared with each
                // element's Equals.
                if (!filter.ValidControls.SequenceEqual(app.ValidControls)) return false;
            }

            // Filter by LaunchParams if provided
            if (filter.LaunchParams != null)
            {
                if (!filter.LaunchParams.SequenceEqual(app.LaunchParams)) return false;
            }

            // Filter by ExecutableFile if provided
            if (filter.ExecutableFile != null)
            {
                // An exact, case-sensitive comparison.
                if (app.ExecutableFile != filter.ExecutableFile) return false;
            }

            // Filter by the core package fields
            return _packageService.MatchesVPackageCoreFilter(app,filter);
        }

        /// <summary>
        /// Returns the collected messages. A locked file or a failed scan stops the method before
        /// anything is deleted. Folder and shortcut deletion are both attempted, and each failure
        /// is counted.
        /// </summary>
        public string Remove(VApp app)
        {
            string result = "";
            int errorCount = 0;
            // Check for files in use
            try
            {
                if (Directory.Exists(app.Path))
                {
                    var files = Directory.GetFiles(app.Path, "*", SearchOption.AllDirectories);
                    foreach (var file in files)
                    {
                        if (FileUtils.IsFileInUse(file))
                        {
                            result += Theme.WriteErrorLine($"File in use: {file}. Cannot remove {app.Name}:{app.Version}.");
                            return result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result += Theme.WriteErrorLine($"Error checking files in {app.Path}: {ex.Message}");
                return result;
            }

            // Remove app
            try
            {
                Theme.WriteLine($"Removing {app.Name}:{app.Version} from {app.Path} :");
                Theme.WriteLine($"{_fileService.DeleteDirectory(app.Path)}");
            }
            catch (Exception ex)
            {
                result += Theme.WriteErrorLine($"Error removing {app.Name}:{app.Version} from {app.Path}: {ex.Message}");
                errorCount++;
            }
            try
            {
                // The shortcut is expected at <shortcuts folder>\<app name>.lnk.
                string shortcutPath =System.IO.Path.Combine(_pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_SHORTCUTS_PATH), app.Name+".lnk"); 
                Theme.WriteLine("Removing Shortcut "+shortcutPath+" :");
                Theme.WriteLine($"{_fileService.DeleteFile(shortcutPath)}");
            }
            catch (Exception ex)
            {
                result += Theme.WriteErrorLine($"Error removing {app.Name}:{app.Version} from {app.Path}: {ex.Message}");
                errorCount++;
            }
            
            
            // The success text is added only when neither deletion step threw.
            if (errorCount == 0)
            {
                result += "Successfully Removed "+app.Name;
            }
            return result;
        }

        /// <summary>
        /// Null when nothing matches.
        /// </summary>
        public VApp? FindFirstInstalledApp(VApp? filter = null)
        {
            return SearchInstalledApps(filter,true).Values.FirstOrDefault();
        }
    }
}
