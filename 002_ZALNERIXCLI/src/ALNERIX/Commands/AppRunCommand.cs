/*
 * Runs one installed application. It splits the arguments into a package id and a launch parameter
 * index, and checks that the applications library folder exists. It then looks up the first
 * installed app with that package id and prints what the launch service returns.
 */
using ALNERIX.DTOs;
using ALNERIX.Interfaces;
using ALNERIX.PackageEnums;

namespace ALNERIX.Commands
{
    public class AppRunCommand : ICommand
    {
        private readonly IPathsService _pathsService;
        private readonly IVAppService _appService;
        private readonly IProcessLaunchService _processLaunchService;

        public AppRunCommand(IPathsService pathsService, IVAppService appService, IProcessLaunchService processLaunchService, Dictionary<string, CommandOption> options)
        {
            _pathsService = pathsService;
            _appService = appService;
            _processLaunchService = processLaunchService;
            Options = options;
        }

        public Dictionary<string, CommandOption> Options { get; set; }

        public string Description => "Runs an installed application, optionally with one of its launch parameters.";

        public Dictionary<string, ICommand> Subcommands { get; } = new Dictionary<string, ICommand>();

        public void Execute(string[] args)
        {
            string? packageId = null;
            int launchParam = -1;
            // Any argument that parses as an int becomes the launch parameter, and any other
            // argument becomes the package id, with later ones overwriting earlier ones. "foo 2"
            // gives "foo" and 2, while "2 3" leaves the id null and the parameter 3. With no
            // number the parameter stays -1, and that is passed on to LaunchApp.
            foreach (var arg in args)
            {
                if (int.TryParse(arg, out int number))
                {
                    launchParam = number;
                }
                else
                {
                    packageId = arg;
                }
            }
            // The library check comes before the id check, so a missing library is reported even
            // when no package id is given.
            if (!Directory.Exists(_pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_APPLICATIONS_PATH)))
            {
                Theme.WriteErrorLine("No applications library found: ZALNERIX_APPLICATIONS_PATH is " + _pathsService.GetPathFromReg(ZALNERIX_PATHS.ZALNERIX_APPLICATIONS_PATH));
                return;
            }
            if (packageId == null)
            {
                Theme.WriteErrorLine("No package id given");
                return;
            }

            VApp filter = new VApp();
            // ResetProperties nulls or defaults every writable property, so PackageId is the only
            // property the filter sets.
            filter.ResetProperties();
            filter.PackageId = packageId;
            VApp? app = _appService.FindFirstInstalledApp(filter);
            if (app == null)
            {
                Theme.WriteErrorLine("No application found with package id: " + packageId);
                return;
            }
            Theme.WriteLine(_processLaunchService.LaunchApp(app, null, launchParam));
        }
    }
}
