/*
 * Runs the "version" command, which passes its arguments to one or more component subcommands and
 * falls back to the CLI version when none is named. The constructor builds a single options table
 * and gives that same instance to every subcommand. Each subcommand therefore sees all three
 * options and picks out the ones it acts on.
 */
using ALNERIX.Constants;
using ALNERIX.DTOs;
using ALNERIX.Interfaces;
using ALNERIX.PackageEnums;
using ZALNERIX_Common.Interfaces;

namespace ALNERIX.Commands
{
    public class VersionCommand : CommandBase
    {

        public VersionCommand(IAppSettings appSettings, IRegistryService registryService, ILedHostService ledHostService, ILedWinService ledWinService)
        {
            Options = new Dictionary<string, CommandOption>
            {
                { "[path]", new CommandOption("Checks files in specified path") },
                { "-path", new CommandOption("Shows the path to the coponent location") },
                { "-report", new CommandOption("Reports compatility with current runtime",new List<string>{"ledhost","ledwin"}) }

            };
            Subcommands = new Dictionary<string, ICommand>
            {
                { "cli", new VersionCliCommand(appSettings, Options) },
                { "runtime", new VersionRuntimeCommand(appSettings, registryService, Options) },
                { "sdk", new VersionSDKCommand(appSettings, registryService, Options) },
                { "installer", new VersionInstallerCommand(appSettings, registryService, Options) },
                { "ledhost", new VersionLedHostCommand(ledHostService, Options) },
                { "ledwin", new VersionLedWinCommand(ledWinService, Options) }
            };
        }
        public override Dictionary<string, ICommand> Subcommands { get; }
        public override string Description => "Displays the version of ZALNERIX Environment components, supports multiple subcommands";
        public override string Name => "version";

        public override void Execute(string[] args)
        {
            // Subcommand names are matched case-sensitively, unlike options. For "version cli
            // runtime -path", both names are removed, leaving ["-path"]. Then cli and runtime each
            // run with that array, in the order they were typed. A repeated name runs its
            // subcommand again.
            if (Subcommands != null && args.Any(Subcommands.ContainsKey))
            {
                string[] subArgs = args.Where(x => !Subcommands.ContainsKey(x)).ToArray();
                foreach (string arg in args)
                {
                    if (Subcommands.TryGetValue(arg, out ICommand command))
                    {
                        command.Execute(subArgs);
                    }
                }
            }
            else if (Subcommands == null || Subcommands.Count == 0)
            {
                ExecuteCommand(args);
            }
            else
            {
                // When no subcommand is named, as in "version -path", every argument goes
                // unchanged to the cli subcommand.
                Subcommands["cli"].Execute(args);
            }
        }


        protected override void ExecuteCommand(string[] args)
        {
            Messages.InvalidSubcommand(this);
        }
    }
}
