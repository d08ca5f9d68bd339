/*
 * Finds one package file, either by file path or by name through the package service, and prints
 * what the package details service reads from it. After parsing the flags and the target, it
 * builds a VPackage from the file. It then prints the summary, the type, the contents and the
 * details in that fixed order, each only when its flag is set.
 */
using ALNERIX.DTOs;
using ALNERIX.Interfaces;
using ALNERIX.PackageEnums;

namespace ALNERIX.Commands
{
    public class PackageInfoCommand : ICommand
    {
        private readonly IPackageService _packageService;
        private readonly IPackageDetailsService _packageDetailsService;
        private readonly IPathsService _pathsService;

        public string Description => "Gets the details packages path. [packageName] -details show details (default) contents shows contents option to set";
        public Dictionary<string, ICommand> Subcommands { get; } = new Dictionary<string, ICommand>();

        public PackageInfoCommand(IPathsService pathsService, IPackageDetailsService packageDetailsService, IPackageService packageService, Dictionary<string, CommandOption> options)
        {
            _packageService = packageService;
            _pathsService = pathsService;
            _packageDetailsService = packageDetailsService;
            Options = options;
        }


        /// <summary>
        /// Shared with the other package subcommands. Every key counts as a flag here, but only
        /// -content, -detail, -type and -info change the output.
        /// </summary>
        public Dictionary<string, CommandOption> Options { get; set; }

        public void Execute(string[] args)
        {
            bool showInfo = false;
            bool showContents = false;
            bool showDetails = false;
            bool showType = false;
            string? path = null;

            // Each argument is tested in order: flag, existing file, then name. A later match
            // replaces an earlier one, and a name lookup's result is stored without any check,
            // which is why the file is checked again below.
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
                    else if (arg.ToLower() == "-type")
                    {
                        showType = true;
                    }
                    else if (arg.ToLower() == "-info")
                    {
                        showInfo = true;
                    }
                }
                else if (System.IO.File.Exists(arg))
                {
                    path = arg;
                }
                else if (arg.Contains("*") || !arg.StartsWith("-"))
                {
                    path = _packageService.FindFirstPackagePath(arg);
                }
            }

            if (path == null)
            {
                Theme.WriteErrorLine("No package path provided");
                return;
            }

            // With no flags the summary is shown, so "info mypkg" behaves like "info mypkg -info".
            if (!showInfo && !showContents && !showDetails && !showType)
            {
                showInfo = true;
            }

            if (path != null)
            {
                // A stored path that is not an existing file ends the command here, with no
                // message.
                if (!System.IO.File.Exists(path))
                    return;

                VPackage package = _packageDetailsService.CreateVPackageFromPath(path);
                // A package built without a Name is taken as having no valid vpk-info.json, and
                // nothing else is printed.
                if (package.Name == null)
                {
                    Theme.WriteErrorLine("No a valid package vpk-info.json found");
                    return;
                }
                Theme.WriteSub("VPackage Found");
                Theme.Write(" : " + path + "\n");
                if (showInfo)
                {
                    _packageDetailsService.ShowPackageInfo(package);
                }
                if (showType)
                {
                    Theme.WriteSub("Package Type : ");
                    Theme.Write(package.Type.GetStringValue() + " \n");
                }

                if (showContents)
                {
                    var content = _packageDetailsService.GetPackageContents(path);
                    if (content != null)
                    {
                        Theme.WriteHeadLine("Package Contents");
                        foreach (var item in content)
                        {
                            Theme.WriteSub(item.Key + " ");
                            Theme.Write($" : {item.Value} \n");
                        }
                    }
                }

                if (showDetails)
                {
                    var details = _packageDetailsService.GetPackageDetails(path);
                    if (details != null)
                    {
                        Theme.WriteHeadLine("Package Details");
                        foreach (var item in details)
                        {
                            // Detail keys fall back to an empty string before printing, while the
                            // content keys above are printed as they are.
                            Theme.WriteSub(item.Key??"");
                            Theme.Write($" : {item.Value} \n");
                        }

                    }
                }
            }
            else
            {
                Theme.WriteErrorLine("Package not found");
            }
        }
    }
}
