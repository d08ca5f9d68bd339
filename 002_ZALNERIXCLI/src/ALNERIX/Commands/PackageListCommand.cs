/*
 * Lists local packages grouped by where they sit, optionally narrowed by folder flags and
 * package-type flags. It takes a path-to-name map from the package service and keeps entries whose
 * path contains any requested folder name. It then drops entries whose type, as reported by the
 * details service, is not among the requested types. The rest are sorted and printed under one
 * header per group, in the order queued, archive, downloads, cache, then everything else as Local.
 * Each line shows name, type and path.
 */
using ALNERIX.Interfaces;
using ALNERIX.PackageEnums;

namespace ALNERIX.Commands
{
    internal class PackageListCommand : ICommand
    {
        private readonly IPackageService _packageService;
        private readonly IPackageDetailsService _packageDetailsService;
        private readonly IPathsService _pathsService;

        public string Description => "Lists the local packages";

        public Dictionary<string, ICommand> Subcommands { get; } = new Dictionary<string, ICommand>
        {
        };

        /// <summary>
        /// Arguments that are not keys in Options are ignored entirely, since this command takes no
        /// positional values.
        /// </summary>
        public PackageListCommand(IPathsService pathsService, IPackageDetailsService packageDetailsService, IPackageService packageService, Dictionary<string, CommandOption> options)
        {
            _packageService = packageService;
            _packageDetailsService = packageDetailsService;
            _pathsService = pathsService;
            Options = options;
        }
        public Dictionary<string, CommandOption> Options { get; set; }
        public void Execute(string[] args)
        {
            // Keys are package paths and values are package names, as the print loop shows the
            // name from Value and the path from Key.
            Dictionary<string, string> packages = _packageService.ListAllPackagesLocallyByPathFiltered();
            Dictionary<string, string> filteredPackages = new Dictionary<string, string>();
            List<string> pathArgs = new List<string>();
            List<string> packageTypeArgs = new List<string>();
            if (args.Length > 0)
            {
                foreach (var arg in args)
                {
                    // Folder flags and type flags collect into separate lists. Entries within one
                    // list combine as OR, and the two lists combine as AND.
                    if (Options != null && Options.ContainsKey(arg.ToLower())) {
                        if (arg.ToLower() == "-queue")
                        {
                            pathArgs.Add(ZALNERIX_PACKAGES_PATHS.QUEUED.GetStringValue());
                        }
                        else if (arg.ToLower() == "-archive")
                        {
                            pathArgs.Add(ZALNERIX_PACKAGES_PATHS.ARCHIVE.GetStringValue());
                        }
                        else if (arg.ToLower() == "-download")
                        {
                            pathArgs.Add(ZALNERIX_PACKAGES_PATHS.DOWNLOADS.GetStringValue());
                        }
                        else if (arg.ToLower() == "-apps")
                        {
                            packageTypeArgs.Add(ZALNERIX_PACKAGE_TYPE.PACKAGE_APP.GetStringValue());
                        }
                        else if (arg.ToLower() == "-media")
                        {
                            packageTypeArgs.Add(ZALNERIX_PACKAGE_TYPE.PACKAGE_MEDIA.GetStringValue());
                        }
                    }
                }
            }
            foreach (var package in packages)
            {
                // Matching is a substring test on the full path, so a folder name appearing
                // anywhere in the path counts as a match. The indexer is used because a path can
                // match more than one requested folder, and Add would throw on the second.
                if (pathArgs.Count > 0)
                {
                    foreach (var pathArg in pathArgs)
                    {
                        if (package.Key.Contains(pathArg))
                        {
                            filteredPackages[package.Key] = package.Value;
                        }
                    }
                } else
                {
                    // Keys come from a dictionary, so Add cannot meet a duplicate here.
                    filteredPackages.Add(package.Key, package.Value);
                }

            }
            // Type filtering asks the details service once for each remaining package.
            if (packageTypeArgs.Count > 0)
            {
                foreach(var package in filteredPackages)
                {
                    if (!packageTypeArgs.Contains(_packageDetailsService.GetPackageType(package.Key).GetStringValue()))
                    {
                        filteredPackages.Remove(package.Key);
                    }
                }
            }
            if (filteredPackages.Count > 0)
            {
                List<string> packagePathOrder = new List<string>();
                packagePathOrder.Add(ZALNERIX_PACKAGES_PATHS.QUEUED.GetStringValue());
                packagePathOrder.Add(ZALNERIX_PACKAGES_PATHS.ARCHIVE.GetStringValue());
                packagePathOrder.Add(ZALNERIX_PACKAGES_PATHS.DOWNLOADS.GetStringValue());
                packagePathOrder.Add(ZALNERIX_PACKAGES_PATHS.CACHE.GetStringValue());
                packagePathOrder.Add("Local");
                // Each package gets the index of the first folder name its path contains, checked
                // in the order queued, archive, downloads, cache; anything else gets 4 for Local.
                // OrderBy is stable, so within a group the service's order is kept. Example: a
                // path containing the archive folder name gets 1 and prints after every queued
                // entry (0).
                var packages_sorted = filteredPackages.OrderBy(package => package.Key.Contains(ZALNERIX_PACKAGES_PATHS.QUEUED.GetStringValue()) ? packagePathOrder.IndexOf(ZALNERIX_PACKAGES_PATHS.QUEUED.GetStringValue()) : package.Key.Contains(ZALNERIX_PACKAGES_PATHS.ARCHIVE.GetStringValue()) ? packagePathOrder.IndexOf(ZALNERIX_PACKAGES_PATHS.ARCHIVE.GetStringValue()) : package.Key.Contains(ZALNERIX_PACKAGES_PATHS.DOWNLOADS.GetStringValue()) ? packagePathOrder.IndexOf(ZALNERIX_PACKAGES_PATHS.DOWNLOADS.GetStringValue()) : package.Key.Contains(ZALNERIX_PACKAGES_PATHS.CACHE.GetStringValue()) ? packagePathOrder.IndexOf(ZALNERIX_PACKAGES_PATHS.CACHE.GetStringValue()) : packagePathOrder.IndexOf("Local")).ToList();
                Theme.WriteLine("Local packages found details are name, type and path \n");
                if (pathArgs.Count > 0)
                {
                    Theme.WriteLine("Filtering by paths: " +string.Join(", ", pathArgs));
                }
                if (packageTypeArgs.Count > 0)
                {
                    Theme.WriteLine("Filtering by package: "+string.Join(", ", packageTypeArgs));
                }
                // Printing uses the same first-match order as the sort, so each group is
                // contiguous and one flag per group is enough to print its header once.
                bool queuedHeaderPrinted = false;
                bool archiveHeaderPrinted = false;
                bool downloadHeaderPrinted = false;
                bool cacheHeaderPrinted = false;
                bool localHeaderPrinted = false;
                foreach (var package in packages_sorted)

                {
                    if (package.Key.Contains(ZALNERIX_PACKAGES_PATHS.QUEUED.GetStringValue()))
                    {
                        if (!queuedHeaderPrinted)
                        {
                            Theme.WriteHeadLine("In Queue: ");
                            queuedHeaderPrinted = true;
                        }
                    } else if (package.Key.Contains(ZALNERIX_PACKAGES_PATHS.ARCHIVE.GetStringValue()))
                    {
                        if (!archiveHeaderPrinted)
                        {
                            Theme.WriteHeadLine("\nArchived: ");
                            archiveHeaderPrinted = true;
                        }
                    } else if (package.Key.Contains(ZALNERIX_PACKAGES_PATHS.DOWNLOADS.GetStringValue()))
                    {
                        if (!downloadHeaderPrinted)
                        {
                            Theme.WriteHeadLine("\nDownloads: ");
                            downloadHeaderPrinted = true;
                        }
                    }
                    else if (package.Key.Contains(ZALNERIX_PACKAGES_PATHS.CACHE.GetStringValue()))
                    {
                        if (!cacheHeaderPrinted)
                        {
                            Theme.WriteHeadLine("\nCache: ");
                            cacheHeaderPrinted = true;
                        }
                    } else
                    {
                        if (!localHeaderPrinted)
                        {
                            Theme.WriteHeadLine("\nLocal: ");
                            localHeaderPrinted = true;
                        }
                    }
                    // The type is looked up again for display, even when the filter has already
                    // checked it.
                    Theme.Write(package.Value + " ");
                    Theme.WriteMark($" {_packageDetailsService.GetPackageType(package.Key)}");
                    Theme.WriteSub("  "+package.Key+" \n"); 
                }
            }
            else
            {
                Theme.WriteLine($"No packages found");
            }
        }
    }
}
