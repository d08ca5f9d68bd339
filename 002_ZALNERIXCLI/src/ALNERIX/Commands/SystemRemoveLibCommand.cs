/*
 * Removes installed content chosen by flags: apps, media packs, shortcuts, package files with
 * their downloads and cache, and saved hardware profiles. Arguments become flags, then a typed
 * CONFIRM is required unless -force is given, and each selected group is removed in a fixed order.
 * Apps and media are removed through their services before their folders are deleted if empty.
 * Roots come from the paths service. -test prints the same steps but skips the service Remove
 * calls and direct file and folder deletes, and passes the flag on to DeleteDirectoryIfEmpty.
 */
using ALNERIX.DTOs;
using ALNERIX.Interfaces;
using ALNERIX.PackageEnums;

namespace ALNERIX.Commands
{
    class SystemRemoveLibCommand : ICommand
    {
        private readonly IVAppService _appService;
        private readonly IVMediaService _mediaService;
        private readonly IPackageService _packageService;
        private readonly IPathsService _pathsService;

        public SystemRemoveLibCommand(IPathsService pathsService, IVAppService appService, IVMediaService mediaService, IPackageService packageService, Dictionary<string, CommandOption> options)
        {
            _appService = appService;
            _mediaService = mediaService;
            _packageService = packageService;
            _pathsService = pathsService;
            Options = options;
        }
        public string Description => "Removes parts of the library used for uninstalling and clean up.";
        public Dictionary<string, ICommand> Subcommands { get; } = new Dictionary<string, ICommand>();
        public Dictionary<string, CommandOption> Options { get; set; }
        public void Execute(string[] args)
        {
            // Arguments that are not recognised flags are ignored; this command takes no
            // positional arguments.
            bool apps = false;
            bool media = false;
            bool packages = false;
            bool shortcuts = false;
            bool profiles = false;
            bool test = false;

            bool confirm = false;

            bool clearCache = false;
            bool clearDownloads = false;

            if (args.Length > 0)
            {
                foreach (var arg in args)
                {
                    if (Options != null && Options.ContainsKey(arg.ToLower()))
                    {
                        // -packages also turns on clearDownloads and clearCache, so it implies the
                        // full package cleanup; either clear flag can also be given alone.
                        if (arg.ToLower() == "-apps") { apps = true; }
                        else if (arg.ToLower() == "-media") { media = true; }
                        else if (arg.ToLower() == "-packages") { packages = true; clearDownloads = true; clearCache = true; }
                        else if (arg.ToLower() == "-profiles") { profiles = true; }
                        else if (arg.ToLower() == "-shortcuts") { shortcuts = true; }
                        else if (arg.ToLower() == "-force") { confirm = true; }
                        else if (arg.ToLower() == "-test") { test = true; }
                        else if (arg.ToLower() == "-clearcache") { clearCache = true; }
                        else if (arg.ToLower() == "-cleardownloads") { clearDownloads = true; }
                    }
                }
            }

            // Without -force the user must type CONFIRM, compared case-insensitively. Every other
            // line counts as a failed attempt, and the sixth failure returns without removing
            // anything. End of input gives null, which also counts as a failure, so empty
            // redirected input stops after six reads.
            if (!confirm)
            {
                Console.WriteLine("Please type CONFIRM and enter to proceed. Press Ctrl + C to Cancel");
                int attempts = 0;
                string prompt;
                do
                {
                    prompt = Console.ReadLine();
                    if (prompt?.ToUpper() != "CONFIRM")
                    {
                        Console.WriteLine("Invalid input. Please type CONFIRM and enter to proceed. Press Ctrl + C to Cancel");
                        attempts++;
                        if (attempts > 5)
                        {
                            return;
                        }
                    }
                } while (prompt?.ToUpper() != "CONFIRM");
                confirm = true;
            }

            if (confirm)
            {
                // Each installed app goes through the app service; in test mode Remove is never
                // called because || short-circuits.
                if (apps)
                {
                    Theme.WriteHeadLine("Removing All Apps");
                    foreach (KeyValuePair<string, VApp> app in _appService.SearchInstalledApps(null))
                    {
                        Theme.WriteSubLine("About to Remove " + app.Value.Name);
                        // If Remove's result contains File in use, the app folder is left in
                        // place; otherwise it is deleted if empty.
                        if (test || !_appService.Remove(app.Value).Contains("File in use"))
                        {
                            Theme.WriteLine("Removing App Path " + app.Value.Path);
                            PathUtils.DeleteDirectoryIfEmpty(app.Value.Path, test);
                        }
                    }
                    // The applications root is tried after the app folders so that it can be empty
                    // by then.
                    PathUtils.DeleteDirectoryIfEmpty(_pathsService.GetPathFromReg(PackageEnums.ZALNERIX_PATHS.ZALNERIX_APPLICATIONS_PATH), test);
                }

                if (media)
                {
                    Theme.WriteHeadLine("Removing All Media Packs");
                    foreach (KeyValuePair<string, VMedia> mediaPack in _mediaService.SearchInstalledMedia(null))
                    {
                        Theme.WriteSubLine("Remove " + mediaPack.Value.Name);
                        if (test || !_mediaService.Remove(mediaPack.Value).Contains("File in use"))
                        {
                            Theme.WriteLine("Removing Media Path " + mediaPack.Value.Path);
                            PathUtils.DeleteDirectoryIfEmpty(mediaPack.Value.Path, test);
                        }
                    }

                    // The MYMEDIA subfolder is removed before the media root, since the root can
                    // only be deleted once it is empty.
                    PathUtils.DeleteDirectoryIfEmpty(Path.Combine(_pathsService.GetPathFromReg(PackageEnums.ZALNERIX_PATHS.ZALNERIX_MEDIA_PATH), PackageEnums.ZALNERIX_MEDIA_PATHS.MYMEDIA.GetStringValue()), test);
                    PathUtils.DeleteDirectoryIfEmpty(_pathsService.GetPathFromReg(PackageEnums.ZALNERIX_PATHS.ZALNERIX_MEDIA_PATH), test);

                }
                if (shortcuts)
                {
                    string shortcutsPath = _pathsService.GetPathFromReg(PackageEnums.ZALNERIX_PATHS.ZALNERIX_SHORTCUTS_PATH);
                    Theme.WriteHeadLine("Removing All Shortcuts in " + shortcutsPath);
                    // Only top-level .lnk files are removed; a missing folder yields an empty
                    // array, so the loop does nothing.
                    foreach (string file in Directory.Exists(shortcutsPath) ? Directory.GetFiles(shortcutsPath, "*.lnk") : [])
                    {
                        Theme.WriteLine("Removing " + file);
                        if (!test)
                        {
                            File.Delete(file);
                        }
                    }
                    PathUtils.DeleteDirectoryIfEmpty(shortcutsPath, test);
                }

                // Any of the three flags enters this block, and each ZALNERIX_PACKAGES_PATHS value
                // is then passed through the branches below.
                if (packages || clearCache || clearDownloads)
                {
                    // Get the path to the Packages directory
                    string packagesPath = _pathsService.GetPathFromReg(PackageEnums.ZALNERIX_PATHS.ZALNERIX_PACKAGES_PATH);
                    Theme.WriteHeadLine("Removing All Packages");

                    // Define file extensions to be removed
                    string[] fileExtensions = new[]
                    {
                        PackageEnums.ZALNERIX_PACKAGE_FILE_NAMES.VPACK_FILE_EXTENSION.GetStringValue(),
                        ".zip",
                        ".tar.gz"
                    };

                    // Get all subpaths in the Packages directory
                    List<string> subPaths = Enum.GetValues<PackageEnums.ZALNERIX_PACKAGES_PATHS>()
                        .Select(path => path.GetStringValue()).ToList();
                    // Folders inside the downloads folder, each cleaned separately when downloads
                    // are cleared.
                    List<string> downloadSubPaths = new List<string>();
                    downloadSubPaths.AddRange(Enum.GetValues<PackageEnums.ZALNERIX_PACKAGES_DOWNLOADS_SUB_PATHS>()
                        .Select(path => path.GetStringValue()));
                    
                    foreach (string subPath in subPaths)
                    {
                        // The downloads subpath hits this branch, and with -packages also the
                        // else-if below. Its inner folders are emptied here first so the downloads
                        // folder itself can be empty when it is checked there.
                        if (subPath == PackageEnums.ZALNERIX_PACKAGES_PATHS.DOWNLOADS.GetStringValue() && clearDownloads)
                        {

                            Theme.WriteSubLine("Clearing Download Data " + Path.Combine(packagesPath, subPath));
                            foreach (string dlsubPath in downloadSubPaths)
                            {
                                string subPackagesPath = Path.Combine(packagesPath, subPath, dlsubPath);
                                // Check if the combined path exists
                                if (Directory.Exists(subPackagesPath))
                                {
                                    // Get all files with the specified file extensions
                                    foreach (string file in Directory.GetFiles(subPackagesPath, "*.*", SearchOption.TopDirectoryOnly)
                                                  .Where(file => fileExtensions.Any(ext => file.EndsWith(ext, StringComparison.OrdinalIgnoreCase)))
                                                  .ToArray())
                                    {
                                        Theme.WriteLine("Deleting " + file);
                                        if (!test)
                                        {
                                            File.Delete(file);
                                        }
                                    }
                                    Theme.WriteLine("Removing Path " + subPackagesPath);
                                    // Download sub-folders are removed only with -packages;
                                    // -cleardownloads alone deletes matching files but keeps the
                                    // folders.
                                    if (packages)
                                    {
                                        PathUtils.DeleteDirectoryIfEmpty(subPackagesPath, test);
                                    }
                                }
                                else
                                {
                                    Theme.WriteLine("Directory not found: " + subPackagesPath);
                                }
                            }
                        }
                        // The cache is emptied completely: every top-level file whatever its
                        // extension, and every subfolder recursively.
                        if (subPath == PackageEnums.ZALNERIX_PACKAGES_PATHS.CACHE.GetStringValue() && clearCache)
                        {
                            string cachePath = Path.Combine(packagesPath, subPath);
                            if (Directory.Exists(cachePath))
                            {
                                Theme.WriteSubLine("Clearing Cache in " + cachePath);
                                // Delete all files in the cache directory
                                foreach (string file in Directory.GetFiles(cachePath, "*.*", SearchOption.TopDirectoryOnly))
                                {
                                    Theme.WriteLine("Deleting file: " + file);
                                    if (!test)
                                    {
                                        File.Delete(file);
                                    }
                                }

                                // Remove all subdirectories in the cache directory
                                foreach (string directory in Directory.GetDirectories(cachePath, "*", SearchOption.TopDirectoryOnly))
                                {
                                    Theme.WriteLine("Deleting directory: " + directory);
                                    if (!test)
                                    {
                                        Directory.Delete(directory, true);
                                    }
                                }
                            }
                            else
                            {
                                Theme.WriteLine("Cache directory not found: " + cachePath);
                            }
                        }
                        else if (packages)
                        {
                            // Every other package subpath, and the downloads folder itself, loses
                            // only files whose names end in the package extension, .zip or
                            // .tar.gz, compared case-insensitively. EndsWith is used so the double
                            // .tar.gz suffix matches. The folder is then deleted if empty.
                            string subPackagesPath = Path.Combine(packagesPath, subPath);

                            Theme.WriteSubLine("Clearing " + Path.Combine([subPackagesPath]));

                            // Check if the combined path exists
                            if (Directory.Exists(subPackagesPath))
                            {
                                // Get all files with the specified file extensions
                                foreach (string file in Directory.GetFiles(subPackagesPath, "*.*", SearchOption.TopDirectoryOnly)
                                              .Where(file => fileExtensions.Any(ext => file.EndsWith(ext, StringComparison.OrdinalIgnoreCase)))
                                              .ToArray())
                                {
                                    Theme.WriteLine("Deleting " + file);
                                    if (!test)
                                    {
                                        File.Delete(file);
                                    }
                                }
                                Theme.WriteLine("Removing Path " + subPackagesPath);
                                PathUtils.DeleteDirectoryIfEmpty(subPackagesPath, test); // Delete folder if empty
                            }
                            else
                            {
                                Theme.WriteLine("Directory not found: " + subPackagesPath);
                            }
                        }
                    }

                }

                // Deletes each .ini file directly inside the runtime profiles folder; the folder
                // itself is kept.
                if (profiles)
                {
                    // Get the path to the profiles directory
                    string profilesPath = Path.Combine(_pathsService.GetPathFromReg(PackageEnums.ZALNERIX_PATHS.ZALNERIX_RUNTIME_PATH), PackageEnums.ZALNERIX_RUNTIME_PATHS.PROFILES.GetStringValue());
                    Theme.WriteHeadLine("Removing All Profiles in " + profilesPath);
                    foreach (string file in Directory.Exists(profilesPath) ? Directory.GetFiles(profilesPath, "*.ini") : [])
                    {
                        Theme.WriteLine("Removing " + file);
                        if (!test)
                        {
                            File.Delete(file);
                        }
                    }
                }
            }
        }
    }
}
