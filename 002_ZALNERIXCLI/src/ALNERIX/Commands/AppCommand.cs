using ALNERIX.Interfaces;

namespace ALNERIX.Commands
{
    public class AppCommand : CommandBase
    {
        public override string Description => "Runs installed applications (the shortcuts made by 'package install' use it)";

        public override string Name => "app";

        public override Dictionary<string, ICommand> Subcommands { get; }

        public AppCommand(IPathsService _pathsService, IVAppService _appService, IProcessLaunchService _processLaunchService)
        {
            Options = new Dictionary<string, CommandOption>
                {
                    { "packageid", new CommandOption("the package id of the installed application (*partofname* for wildcard)", new List<string>{"run"}) },
                    { "[N]", new CommandOption("the launch parameters to use (index in LaunchParams)", new List<string>{"run"}) },
                };

            Subcommands = new Dictionary<string, ICommand>
                {
                    { "run", new AppRunCommand(_pathsService, _appService, _processLaunchService, Options) }
                };
        }
    }
}
