/*
 * Removes one installed media pack, chosen by directory path, braced GUID or package name. Execute
 * resolves the arguments to a directory, rebuilds the media record from that directory through the
 * package details service, and passes the record to the media service's Remove. No flag is read;
 * any argument matching an Options key is skipped.
 */
using ALNERIX.DTOs;
using ALNERIX.Interfaces;
using ALNERIX.PackageEnums;

namespace ALNERIX.Commands
{
    public class MediaRemoveCommand : ICommand
    {
        private readonly IPathsService _pathsService;
        private readonly IVMediaService _mediaService;
        private readonly IPackageDetailsService _packageDetailsService;
        private readonly IProcessLaunchService _processLaunchService;

        public MediaRemoveCommand(IPathsService pathsService, IPackageDetailsService packageDetailsService,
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

        public string Description => "Removes the local media ";

        public Dictionary<string, ICommand> Subcommands { get; } = new Dictionary<string, ICommand>();

        public void Execute(string[] args)
        {
            string? pathToFile = null;

            VMedia? vMedia;

            foreach (var arg in args)
            {
                // The test is the reverse of the info command's: flag keys are skipped, and every
                // other argument is matched as a path, id or name. The last match wins.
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


                        // When the found media has no Path, pathToFile keeps whatever an earlier
                        // argument set. If nothing set it, it stays null and leads to the error
                        // below.
                        if (media.Path != null)
                        {
                            pathToFile = media.Path;
                        }
                    }
                }

            }
            if (pathToFile == null)
            {
                Theme.WriteErrorLine("No Media found");
                return;
            }
            // The record is rebuilt from the directory rather than reusing the lookup result, so
            // every input route reaches Remove the same way.
            vMedia = _packageDetailsService.CreateVMediaFromPath(pathToFile);
            _mediaService.Remove(vMedia);
        }
    }
}
