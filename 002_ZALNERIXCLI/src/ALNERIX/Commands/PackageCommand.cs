/*
 * Defines the top-level "package" command, which does no package work itself and hands work to
 * four subcommands: path, info, list and install. The constructor builds one option table and
 * gives that same dictionary to every subcommand. Execute picks the subcommands named in the
 * arguments and runs each one with the arguments that remain.
 */
using ALNERIX.Constants;
using ALNERIX.Interfaces;

namespace ALNERIX.Commands
{
    public class PackageCommand : CommandBase
    {
        public override string Description => "Manage Packages. Which can be apps, media or system updates. Packages downloaded from the cloud, stored locally and then installed";

        public override string Name => "package";

        public override Dictionary<string, ICommand> Subcommands { get; }

        public PackageCommand(IPathsService pathsService, IFileService fileService, IPackageDetailsService packageDetailsService, IPackageService packageService)
        {
            // Each entry maps an option key to help text and the names of the subcommands it
            // belongs to. Because the table is shared, an option meant for one subcommand is still
            // a flag key for the others: PackageInfoCommand, for example, treats "-queue" as a
            // flag and ignores it rather than reading it as a name. The bracketed keys match only
            // if typed literally.
            Options = new Dictionary<string, CommandOption>
                {
                    { "[path]", new CommandOption("the specified path to check", null) },
                    { "-set", new CommandOption("sets a [path] to be used for the package directory.", new List<string>{"path"}) },
                    { "-setshortcuts", new CommandOption("sets the installed packages shortcuts path.", new List<string>{"path"}) },
                    { "-shortcuts", new CommandOption("shows the current installed packages shortcuts path.", new List<string>{"path"}) },
                    { "-createdirs", new CommandOption("for path; creates the sub directories for the package library", new List<string>{"path"}) },
                    { "-info", new CommandOption("shows the package info", new List<string>{"info"}) },
                    { "-content", new CommandOption("shows the contents of a package", new List<string>{"info"}) },
                    { "-detail", new CommandOption("shows the ZALNERIX info details", new List<string>{"info"}) },
                    { "-type", new CommandOption("prints ZALNERIX package type", new List<string>{"info"}) },
                    { "-queue", new CommandOption("searches for packages in the queued", new List<string>{"list"}) },
                    { "-archive", new CommandOption("searches for packages in the archive", new List<string>{"list"}) },
                    { "-download", new CommandOption("searches for packages in the downloads", new List<string>{"list"}) },
                    { "-apps", new CommandOption("finds application package type", new List<string>{"list"}) },
                    { "-media", new CommandOption("prints media package type", new List<string>{"list"}) },
                    { "[packageid] *partofname* for wildcard", new CommandOption("installs package name", new List<string>{"install"}) },
                    { "-processqueue", new CommandOption("installs all queded packages name", new List<string>{"install"}) },
                    { "-showoutput", new CommandOption("Show files and other output details when installing ", new List<string>{"install"}) },
                    { "-test", new CommandOption("tests the install", new List<string>{"install"}) },
                };

            Subcommands = new Dictionary<string, ICommand>
                {
                    { "path", new PackagePathCommand(pathsService, fileService, Options) },
                    { "info", new PackageInfoCommand(pathsService, packageDetailsService,packageService, Options) },
                    { "list", new PackageListCommand(pathsService, packageDetailsService,packageService, Options) },
                    { "install",new PackageInstallCommand(pathsService, fileService,packageService, Options)}
                };
        }
        public override void Execute(string[] args)
        {
            // Subcommand names are matched with the dictionary's default case-sensitive
            // comparison. Option keys differ: PackageInfoCommand lower-cases an argument before
            // looking it up.
            if (Subcommands != null && args.Any(Subcommands.ContainsKey))
            {
                // Get the remaining arguments that aren't subcommands
                string[] subCommandArgs = args.Where(x => !Subcommands.ContainsKey(x)).ToArray();

                // Execute subcommands with remaining arguments
                foreach (string subcmd in args)
                {
                    // Every subcommand name is removed from the forwarded arguments, and each
                    // named subcommand runs in argument order with the same remainder. For
                    // example, "info list foo -type" runs info and then list, both with ["foo",
                    // "-type"]. A name given twice runs twice.
                    if (Subcommands.TryGetValue(subcmd, out ICommand? command))
                    {
                        command.Execute(subCommandArgs);
                    }
                }
                return;
            }
            else if (Subcommands == null || Subcommands.Count == 0)
            {
                // No subcommands, execute normally with all args
                ExecuteCommand(args);
            }
            else
            {
                // Arguments that name no subcommand end here, as does the empty-table case above;
                // both reach ExecuteCommand.
                ExecuteCommand(args);
            }
        }
        /// <summary>
        /// Reached only when no subcommand was named. It reports an invalid subcommand instead of
        /// doing any package work.
        /// </summary>
        protected override void ExecuteCommand(string[] args)
        {
            Messages.InvalidSubcommand(this);
        }
    }
}
