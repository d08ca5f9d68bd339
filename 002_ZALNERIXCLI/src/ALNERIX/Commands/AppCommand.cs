/*
 * Defines the top-level "app" command. Both of its options are tied to "run", and "run" is its
 * only subcommand, which gets the same services and the same Options dictionary.
 */
using ALNERIX.Interfaces;

namespace ALNERIX.Commands
{
    public class AppCommand : CommandBase
    {
        public override string Description => "Runs installed applications (the shortcuts made by 'package install' use it)";

        public override string Name => "app";

        public override Dictionary<string, ICommand> Subcommands { get; }

        public AppCommand(IPathsService pathsService, IVAppService appService, IProcessLaunchService processLaunchService)
        {
            Options = new Dictionary<string, CommandOption>
                {
                    { "packageid", new CommandOption("the package id of the installed application (*partofname* for wildcard)", new List<string>{"run"}) },
                    { "[N]", new CommandOption("the launch parameters to use (index in LaunchParams)", new List<string>{"run"}) },
                };

            // Options must be assigned before this line: CommandBase starts Options as an empty
            // dictionary, and AppRunCommand keeps whichever dictionary it is handed.
            Subcommands = new Dictionary<string, ICommand>
                {
                    { "run", new AppRunCommand(pathsService, appService, processLaunchService, Options) }
                };
        }
    }
}
