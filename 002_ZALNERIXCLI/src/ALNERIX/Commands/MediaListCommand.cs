/*
 * Prints every installed media pack returned by the media service. Each pack appears either as a
 * one-line name, version and path or, with -info, as the full summary from the package details
 * service. Entries with no readable media are still listed, by path, with a warning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ALNERIX.DTOs;
using ALNERIX.Interfaces;

namespace ALNERIX.Commands
{
    public class MediaListCommand : ICommand
    {
        private readonly IPathsService _pathsService;
        private readonly IPackageDetailsService _packageDetailsService;
        private readonly IVMediaService _vMediaService;

        public string Description => "Lists all the locally install media";
        public Dictionary<string, ICommand> Subcommands { get; } = new Dictionary<string, ICommand>();

        public MediaListCommand(IPathsService pathsService,
            IPackageDetailsService packageDetailsService,
            IVMediaService mediaService,
            Dictionary<string, CommandOption> options)
        {
            _pathsService = pathsService;
            _packageDetailsService = packageDetailsService;
            _vMediaService = mediaService;
            Options = options;
        }

          public Dictionary<string, CommandOption> Options { get; set; }

        public void Execute(string[] args)

        {
            // The search runs before the arguments are read. Each entry pairs a path (Key) with
            // its media (Value); a null Value is reported below as having no meta info.
            var installedMedia = _vMediaService.SearchInstalledMedia(null, false);
            bool showInfo = false;
            // Only -info is acted on. All other arguments, including names and paths, are ignored,
            // so the list is never filtered.
            foreach (var arg in args)
            {
                if (Options != null && Options.ContainsKey(arg.ToLower()))
                {
                    if (arg.ToLower() == "-info")
                    {
                        showInfo = true;
                    }

                }

            }

            foreach (var path in installedMedia)
            {
                if (path.Value != null)
                {
                    if (showInfo)
                    {
                        _packageDetailsService.ShowMediaInfo(path.Value);
                    }
                    else
                    {
                        Theme.WriteSub("Media Name : ");
                        Theme.Write(path.Value.Name + ":" + path.Value.Version + " ");
                        Theme.WriteSub("Media Path : ");
                        Theme.Write(path.Value.Path + "\n");
                    }
                }
                else
                {
                    Theme.WriteLine("Media path: " + path.Key + " - No meta info found... application might not be valid");
                }
            }

        }
    }
}
