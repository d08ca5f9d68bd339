/*
 * Resolves one installed media pack from the command arguments and prints facts about it. Execute
 * first scans the arguments, turning flags into booleans and turning a directory, a GUID or a
 * package name into a media path; GUID and name lookups go through the media service. It then
 * prints the path and, depending on the flags, the file list, the property list or the summary
 * from the package details service. The Options dictionary comes from the caller and decides which
 * arguments count as flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNERIX.DTOs;
using ALNERIX.Interfaces;

namespace ALNERIX.Commands
{
    public class MediaInfoCommand : ICommand
    {
        private readonly IVMediaService _mediaService;
        private readonly IPackageDetailsService _packageDetailsService;
        private readonly IPathsService _pathsService;

        public string Description => "Gets the details of a media pack from path, name or id";

        public Dictionary<string, ICommand> Subcommands { get; } = new Dictionary<string, ICommand>();

        public MediaInfoCommand(IPathsService pathsService, IPackageDetailsService packageDetailsService,
            IVMediaService mediaService, Dictionary<string, CommandOption> options)
        {
            _mediaService = mediaService;
            _pathsService = pathsService;
            _packageDetailsService = packageDetailsService;
            Options = options;
        }

           /// <summary>
           /// Set by the constructor. Any argument whose lower-cased text is a key here is treated
           /// as a flag, never as a path or name. Only -content, -detail and -info change anything
           /// below; any other matching key is accepted and ignored.
           /// </summary>
           public Dictionary<string, CommandOption> Options { get; set; }

        public void Execute(string[] args)
        {
            bool showInfo = false;
            bool showContents = false;
            bool showDetails = false;
            string mediaPath = null;

            // Each argument is tested in a fixed order: flag, existing directory, GUID, then name.
            // A later match overwrites mediaPath, so the last resolvable argument wins. A failed
            // lookup ends the command at once, without reading the remaining arguments.
            foreach (var arg in args)
            {
                if (Options != null && Options.ContainsKey(arg.ToLower()))
                {
                    if (arg.ToLower() == "-content")
                    {
                        showContents = true;
                    }
                    else if (arg.ToLower() == "-detail")
                    {
                        showDetails = true;
                    }
                    else if (arg.ToLower() == "-info")
                    {
                        showInfo = true;
                    }
                }
                else if (PathUtils.IsValidPath(arg) && System.IO.Directory.Exists(arg))
                {
                    mediaPath = arg;
                }
                else if (Guid.TryParse(arg, out Guid mediaId))
                {
                    VMedia searchVmedia = new VMedia();
                    searchVmedia.ResetProperties();
                    searchVmedia.Id = mediaId;

                    var media = _mediaService.FindFirstInstalledMedia(searchVmedia);
                    if (media == null)
                    {
                        Theme.WriteErrorLine($"No media found with ID: {mediaId}");
                        return;
                    }

                    mediaPath = media.Path;
                }
                else if (arg.Contains("*") || !arg.StartsWith("-"))
                {
                    VMedia searchVmedia = new VMedia();
                    searchVmedia.ResetProperties();
                    searchVmedia.PackageId = arg;

                    var media = _mediaService.FindFirstInstalledMedia(searchVmedia);
                    if (media == null)
                    {
                        Theme.WriteErrorLine("No media found with name " + arg);
                        return;
                    }

                    mediaPath = media.Path;
                }

            }
            if (mediaPath == null)
            {
                Theme.WriteErrorLine("No media pack found");
                return;
            }

            if (mediaPath != null)
            {
                Theme.WriteHead("ZALNERIX Application Details Path: ");
                Theme.Write(mediaPath + " \n");
            }

            // Contents print before details, and both before the summary, whatever order the flags
            // were typed in.
            if (showContents)
            {
                var content = _packageDetailsService.GetPackageContents(mediaPath);
                if (content != null)
                {
                    Theme.WriteHead("File : Size\n");
                    foreach (var item in content)
                    {
                        Theme.WriteSub(item.Key + ": ");
                        Theme.Write($"{item.Value} \n");
                    }
                }
            }

            if (showDetails)
            {
                var details = _packageDetailsService.GetPackageDetails(mediaPath);
                if (details != null)
                {
                    Theme.WriteHead("Property : Value\n");
                    foreach (var item in details)
                    {
                        Theme.WriteHead(item.Key + ": ");
                        Theme.WriteSub($"{item.Value} \n");
                    }
                }
            }
            // && binds tighter than ||, so the summary shows when neither -content nor -detail was
            // given, or when -info was given. For example, no flags gives the summary alone,
            // "-detail" gives details only, and "-detail -info" gives both.
            if (showDetails == false && showContents == false || showInfo == true)
            {
                var vMedia = _packageDetailsService.CreateVMediaFromPath(mediaPath);
                if (vMedia != null)
                {
                    _packageDetailsService.ShowMediaInfo(vMedia);
                }
                else
                {
                    Theme.WriteErrorLine("No media found");
                }
            }

        }
    }
}
