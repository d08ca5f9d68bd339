/*
 * Shows or changes the media library path that the paths service keeps under ZALNERIX_MEDIA_PATH,
 * and can ask the media service to create the library folders. Arguments are first parsed into
 * flags and a candidate path. Then either the set branch or the show branch runs, followed by
 * folder creation when -createdirs was given.
 */
using ALNERIX.DTOs;
using ALNERIX.Interfaces;
using ALNERIX.PackageEnums;

namespace ALNERIX.Commands
{
    public class MediaPathCommand : ICommand
    {
        private readonly IPathsService _pathsService;
        private readonly IVMediaService _mediaService;

        public MediaPathCommand(IPathsService pathsService, IVMediaService mediaService, Dictionary<string, CommandOption> options)
        {
            _mediaService = mediaService;
            _pathsService = pathsService;
            Options = options;
        }

        public Dictionary<string, CommandOption> Options { get; set; }

        public string Description => "Gets the local media library path. Use the -set [path] option to set";

        public Dictionary<string, ICommand> Subcommands { get; } = new Dictionary<string, ICommand>();

        public void Execute(string[] args)
        {
            bool setPath = false;
            bool createDirs = false;
            string? pathToSet = null;

            foreach (var arg in args)
            {
                if (Options != null && Options.ContainsKey(arg.ToLower()))
                {
                    if (arg.ToLower() == "-set")
                    {
                        setPath = true;
                    }
                    if (arg.ToLower() == "-createdirs")
                    {
                        createDirs = true;
                    }
                }
                else
                {
                    // Any non-flag argument that passes IsValidPath becomes the candidate, and the
                    // last one wins. The path need not exist yet, and it is ignored unless -set is
                    // present.
                    if (PathUtils.IsValidPath(arg))
                    {
                        pathToSet = arg;
                    }
                }
            }
            if (setPath)
            {
                // Returning here also skips -createdirs, so "-set -createdirs" without a path only
                // reports this error.
                if (pathToSet == null)
                {
                    Theme.WriteErrorLine("Error: Cannot set path as no path specified to set");
                    return;
                }

                // The folder is created before the path is stored, so the value is written only
                // once the folder is in place.
                if (!Directory.Exists(pathToSet))
                    Directory.CreateDirectory(pathToSet);


                // A return value of 0 is treated as success; any other value is reported as
                // failure.
                if (_pathsService.SetPathToReg(ZALNERIX_PATHS.ZALNERIX_MEDIA_PATH, pathToSet) == 0)
                {
                    Theme.WriteMarkLine("ZALNERIX media install path set to: " + pathToSet);

                }
                else
                {
                    Theme.WriteErrorLine("Failed to set ZALNERIX media install path to: " + pathToSet);
                }
            }
            else
            {
                Theme.WriteHead("ZALNERIX media install path: ");
                Theme.Write(_pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_MEDIA_PATH) + "\n");
            }
            // Runs after either branch, so it works with a newly set path and with the stored one
            // alike.
            if (createDirs)
            {
                _mediaService.CheckAndCreateMyMediaPath(true);
            }
        }
    }
}
