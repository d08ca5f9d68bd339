/*
 * Shows or changes the packages path and the shortcuts path kept through the paths service, and
 * can create the standard package folder tree. Arguments split into flags, recognized through
 * Options, and one path value taken from the last argument that PathUtils accepts. Setting the
 * shortcuts path ends the call at once. Otherwise the steps run in this order: set the packages
 * path, then either create folders or print the packages path, then print the shortcuts path. So
 * -createdirs given with -set builds under the newly stored path.
 */
using ALNERIX.Interfaces;
using ALNERIX.PackageEnums;

namespace ALNERIX.Commands
{
    public class PackagePathCommand : ICommand
    {
        private readonly IPathsService _pathsService;
        private readonly IFileService _fileService;

        public string Description => "Gets the local packages path. Use the -set [path] option to set";

        public Dictionary<string, ICommand> Subcommands { get; } = new Dictionary<string, ICommand>
        {
        };

        public PackagePathCommand(IPathsService pathsService, IFileService fileService, Dictionary<string, CommandOption> options)
        {
            _pathsService = pathsService;
            _fileService = fileService;
            Options = options;
        }

        public Dictionary<string, CommandOption> Options { get; set; }


        public void Execute(string[] args)
        {
            bool doSetPath = false;
            string? newPath = null;
            bool doCreateDirectories = false;
            bool doSetShortcuts = false;
            bool doShowShortcuts = false;

            // Flag matching lowercases the argument, so keys in Options must be lowercase to
            // match. A non-flag argument that fails PathUtils.IsValidPath is dropped without any
            // message.
            foreach (var arg in args)
            {
                
                if(Options != null && Options.ContainsKey(arg.ToLower()))
                {
                    if(arg.ToLower() == "-set")
                    {
                        doSetPath = true;
                    }
                    if (arg.ToLower() == "-createdirs")
                    {
                        doCreateDirectories = true;
                    }
                    if (arg.ToLower() == "-setshortcuts")
                    {
                        doSetShortcuts = true;
                    }
                    if (arg.ToLower() == "-shortcuts")
                    {
                        doShowShortcuts = true;
                    }
                }
                else
                {
                    if(PathUtils.IsValidPath(arg))
                    {
                        newPath = arg;
                    }
                }
            }
            // -setshortcuts takes priority: when it is present, -set, -createdirs and -shortcuts
            // in the same call are not acted on.
            if (doSetShortcuts) {
                if (newPath == null) {
                    Theme.WriteErrorLine("Error: Cannot set shortcut path as no path specified to set");
                    return;
                }
                // The directory is created before the path is stored, so the stored path names an
                // existing folder.
                if(!Directory.Exists(newPath))
                    Directory.CreateDirectory(newPath);
                // SetPathToReg reports success as 0, and any other value is treated as failure.
                if (_pathsService.SetPathToReg(ZALNERIX_PATHS.ZALNERIX_SHORTCUTS_PATH, newPath) == 0)
                {
                Theme.WriteMarkLine("ZALNERIX shortcut path set to: " + newPath);
                } else
                {
                    Theme.WriteErrorLine("Failed to set ZALNERIX shortcut path to: "+ newPath);
                }
                return;
            }
            if (doSetPath)
            {
                if (newPath == null) {
                    Theme.WriteErrorLine("Error: Cannot set path as no path specified to set");
                    return;
                }
                if (!Directory.Exists(newPath))
                    Directory.CreateDirectory(newPath);
                if (_pathsService.SetPathToReg(ZALNERIX_PATHS.ZALNERIX_PACKAGES_PATH, newPath) == 0)
                {
                    Theme.WriteMarkLine("ZALNERIX Package Install Path set to: " + newPath);
                } else
                {
                    Theme.WriteErrorLine("Failed to set ZALNERIX Package Install Path to: " + newPath);
                }
            }
            // Folders are built under whatever path is stored now, including one just set above.
            // The in-progress and incomplete folders are nested inside downloads.
            if (doCreateDirectories)
            {
                string path = _pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_PACKAGES_PATH);
                _fileService.CreateDirectory(Path.Combine(path, ZALNERIX_PACKAGES_PATHS.ARCHIVE.GetStringValue()));
                _fileService.CreateDirectory(Path.Combine(path, ZALNERIX_PACKAGES_PATHS.QUEUED.GetStringValue()));
                _fileService.CreateDirectory(Path.Combine(path, ZALNERIX_PACKAGES_PATHS.CACHE.GetStringValue()));
                _fileService.CreateDirectory(Path.Combine(path, ZALNERIX_PACKAGES_PATHS.DOWNLOADS.GetStringValue()));
                _fileService.CreateDirectory(Path.Combine(path, ZALNERIX_PACKAGES_PATHS.DOWNLOADS.GetStringValue(), ZALNERIX_PACKAGES_DOWNLOADS_SUB_PATHS.INPROGRESS.GetStringValue()));
                _fileService.CreateDirectory(Path.Combine(path, ZALNERIX_PACKAGES_PATHS.DOWNLOADS.GetStringValue(), ZALNERIX_PACKAGES_DOWNLOADS_SUB_PATHS.INCOMPLETE.GetStringValue()));
                Theme.WriteMarkLine("All package directories created successfully");
            } else
            {
                // Without -createdirs the current packages path is printed, even after a -set.
                Theme.WriteHead("ZALNERIX Package Install Path: ");
                Theme.Write(_pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_PACKAGES_PATH) + "\n");
            }
            if(doShowShortcuts)
            {
                Theme.WriteHead("ZALNERIX Shortcut Path: ");
                Theme.Write(_pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_SHORTCUTS_PATH) + "\n");
            }
        }
    }
}
