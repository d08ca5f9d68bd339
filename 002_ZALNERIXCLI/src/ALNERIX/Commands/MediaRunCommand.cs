/*
 * Launches an installed media pack through the process launch service. Execute first requires the
 * media library directory stored under ZALNERIX_MEDIA_PATH to exist. It then sorts the arguments
 * into a target (a directory, a braced GUID or a package name), pass-through arguments in angle
 * brackets, and an optional integer launch parameter. A target found by name is launched from its
 * lookup record; other targets have their record built from the directory before LaunchMedia is
 * called.
 */
using ALNERIX.DTOs;
using ALNERIX.Interfaces;
using ALNERIX.PackageEnums;

namespace ALNERIX.Commands
{
    public class MediaRunCommand : ICommand
    {
        private readonly IPathsService _pathsService;
        private readonly IVMediaService _mediaService;
        private readonly IPackageDetailsService _packageDetailsService;
        private readonly IProcessLaunchService _processLaunchService;

        public MediaRunCommand(IPathsService pathsService, IPackageDetailsService packageDetailsService,
            IVMediaService mediaService, IProcessLaunchService processLaunchService,
            Dictionary<string, CommandOption> options)
        {
            _processLaunchService = processLaunchService;
            _pathsService = pathsService;
            _packageDetailsService = packageDetailsService;
            _mediaService = mediaService;
            Options = options;

        }

           public Dictionary<string, CommandOption> Options { get; set; }

        public string Description => "Opens media in library path.";

        public Dictionary<string, ICommand> Subcommands { get; } = new Dictionary<string, ICommand>();

        public void Execute(string[] args)
        {
            string? pathToFile = null;
            // Stays -1 unless a numeric argument is given, and is passed to LaunchMedia unchanged.
            int launchParam = -1;
            List<string> mediaArgs = new List<string>();
            VMedia? vMedia = null;
            // This check runs before any argument is read, so even an explicit directory argument
            // cannot be run while the library path is missing.
            if (!System.IO.Directory.Exists(_pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_MEDIA_PATH)))
            {
                Theme.WriteErrorLine(
                    "No media library at found at directory. The directory does not exist. Please set the app path using 'ZALNERIX media path -set [path]'.");
                Theme.WriteMarkLine("Lib path is = " + _pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_MEDIA_PATH));
                return;
            }

            foreach (var arg in args)
            {
                // Flag keys are skipped. For the other arguments, the order of tests decides the
                // meaning: "<3>" is a media argument, "3" and "-5" are launch parameters, and
                // "film" or "-x*" is a package name.
                if (Options == null || !Options.ContainsKey(arg.ToLower()))
                {
                    if (PathUtils.IsValidPath(arg) && System.IO.Directory.Exists(arg))
                    {
                        pathToFile = arg;
                    }
                    else if (arg.StartsWith("{") && arg.EndsWith("}"))
                    {
                        if (Guid.TryParse(arg.ToUpper(), out Guid mediaId))
                        {
                            VMedia searchVmedia = new VMedia();
                            searchVmedia.ResetProperties();
                            searchVmedia.Id = mediaId;

                            var media = _mediaService.FindFirstInstalledMedia(searchVmedia);

                            if (media == null)
                            {
                                Theme.WriteErrorLine("No media found with id " + arg);
                                return;
                            }
                            pathToFile = media.Path;
                        }
                    }
                    else if (arg.StartsWith("<") && arg.EndsWith(">"))
                    {
                        // The text keeps its angle brackets and is forwarded in the order given.
                        mediaArgs.Add(arg);
                    }
                    else
                    {
                        // This test comes before the name lookup, so a package whose name is all
                        // digits cannot be selected by name.
                        if (Int32.TryParse(arg, out int number))
                        {
                            launchParam = number;
                        }
                        else if (arg.Contains("*") || !arg.StartsWith("-"))
                        {
                            VMedia searchVmedia = new VMedia();
                            searchVmedia.ResetProperties();
                            searchVmedia.PackageId = arg;

                            var media = _mediaService.FindFirstInstalledMedia(searchVmedia);

                            if (media == null)
                            {
                                Theme.WriteErrorLine("No media found with package id: " + arg);
                                return;
                            }

                            // Keeping the found record means it is not rebuilt from the path
                            // below.
                            vMedia = media;

                            if (vMedia.Path != null)
                            {
                                pathToFile = vMedia.Path;
                            }
                        }
                    }
                }
            }
            if (pathToFile == null)
            {
                Theme.WriteErrorLine("No media found");
                return;
            }
            // Only directory and GUID targets reach this block. The try block turns a failure to
            // read the directory into an error message instead of an unhandled exception.
            if (vMedia == null)
            {
                try
                {
                    vMedia = _packageDetailsService.CreateVMediaFromPath(pathToFile);
                }
                catch (Exception e)
                {
                    Theme.WriteErrorLine("Error creating vMedia from path: " + e.Message);
                    return;
                }
            }



            _processLaunchService.LaunchMedia(vMedia, mediaArgs.ToArray(), launchParam, true);
        }
    }
}
