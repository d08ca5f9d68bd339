/*
 * Defines the system command, which only dispatches to its hardware and removelib subcommands. One
 * shared option table lists every flag, each tagged with the subcommand it belongs to, and the
 * same dictionary is handed to both subcommand objects. Execute runs every subcommand named in the
 * arguments and passes each one the arguments with all subcommand names removed. When no
 * subcommand is named, it prints the invalid-subcommand message.
 */
using ALNERIX.Interfaces;
using ZALNERIX_Common.Interfaces;

namespace ALNERIX.Commands
{
    public class SystemCommand : CommandBase
    {
        public override string Description => "Manage system settings, software libraries and updates.";

        public override string Name => "system";

        public override Dictionary<string, ICommand> Subcommands { get; }

        /// <summary>
        /// Options must be built before Subcommands, because both subcommands receive this Options
        /// dictionary when they are constructed. The profile-related descriptions embed the
        /// profiles folder name taken from the enum's string value.
        /// </summary>
        public SystemCommand(IPathsService pathsService, IHardwareSettingsService hardwareSettingsService, IVAppService vAppService, IVMediaService vMediaService, IPackageService packageService)
        {
            Options = new Dictionary<string, CommandOption>
            {
                { "[path]", new CommandOption("the specified path to check for hardware settings (ledhost.ini or related .ini)", new List<string> { "hardware" }) },
                { "-setprofile", new CommandOption("sets hardware settings from a profile. Use [Filename] or \"Filename\" (without file " +
                    "extension) to load. Default path is the Runtime/"+PackageEnums.EnumExtensions.GetStringValue(PackageEnums.ZALNERIX_RUNTIME_PATHS.PROFILES)+" directory", new List<string> { "hardware" }) },
                { "-exportprofile", new CommandOption("exports the current hardware settings to a specified path/file. Default path is the Runtime/"+PackageEnums.EnumExtensions.GetStringValue(PackageEnums.ZALNERIX_RUNTIME_PATHS.PROFILES)+" directory", new List<string> { "hardware" }) },   
                { "-listprofiles", new CommandOption("shows a list of all the profile names within the Runtime/"+PackageEnums.EnumExtensions.GetStringValue(PackageEnums.ZALNERIX_RUNTIME_PATHS.PROFILES)+" directory (or other path)", new List<string> { "hardware" }) },
                { "-set", new CommandOption("sets a specific hardware value in the active ledhost.ini. Use {PROPERTY=VALUE} or PROPERTY=VALUE (make sure there is an =). E.g., defRpm=900", new List<string> { "hardware" }) },   
                { "-get", new CommandOption("gets a specific hardware value in the active ledhost.ini. Use {PROPERTY} or just have the = at the end. E.g., defRpm=", new List<string> { "hardware" }) },   
                { "-report", new CommandOption("reports all the setting values in the active ledhost.ini.", new List<string> { "hardware" }) }  ,
                { "-apps", new CommandOption("removes all the installed apps, associated shortcuts, and directories (if empty)", new List<string> { "removelib" }) },
                { "-media", new CommandOption("removes all the installed media packs, associated shortcuts, and directories (if empty)", new List<string> { "removelib" }) },
                { "-packages", new CommandOption("removes all the package data, including cache and downloads", new List<string> { "removelib" }) },
                { "-profiles", new CommandOption("removes all the profiles in the Runtime/"+PackageEnums.EnumExtensions.GetStringValue(PackageEnums.ZALNERIX_RUNTIME_PATHS.PROFILES) + " folder", new List<string> { "removelib" }) },
                { "-shortcuts", new CommandOption("removes all the shortcuts in the Shortcut folder", new List<string> { "removelib" }) },
                { "-cleardownloads", new CommandOption("removes all downloaded temporary data", new List<string> { "removelib" }) },
                { "-clearcache", new CommandOption("removes all temporary cache data", new List<string> { "removelib" }) },
                { "-test", new CommandOption("testing mode for removal - doesn't remove anything, just tests", new List<string> { "removelib" }) },
                { "-force", new CommandOption("forces removal, bypassing user prompts", new List<string> { "removelib" }) }
            };

            // Initialize subcommands dictionary
            Subcommands = new Dictionary<string, ICommand>
            {
                { "hardware", new SystemHardwareCommand(pathsService, hardwareSettingsService, Options) },
                { "removelib", new SystemRemoveLibCommand(pathsService, vAppService, vMediaService, packageService, Options) }
            };
        }

        public override void Execute(string[] args)
        {
            // Subcommand names are matched exactly as typed, so HARDWARE does not select hardware.
            if (Subcommands != null && args.Any(Subcommands.ContainsKey))
            {
                
                // All subcommand names are stripped at once, so each selected subcommand sees the
                // same remaining flags. Example: system hardware -report removelib -test runs
                // hardware and then removelib, each with -report and -test.
                string[] subsubargs = args.Where(x => !Subcommands.ContainsKey(x)).ToArray();
                // Subcommands run in argument order, and a name given twice runs twice.
                foreach(var arg in args)
                {
                    if (Subcommands.TryGetValue(arg, out var subcommand))
                    {
                        subcommand.Execute(subsubargs);
                    }
                }
            }
            else if (Subcommands == null || Subcommands.Count == 0)
            {
                ExecuteCommand(args);
            } else
            {
                ExecuteCommand(args);
            }
        }

        /// <summary>
        /// Reached only when no argument names a subcommand, since this command has no action of
        /// its own.
        /// </summary>
        protected override void ExecuteCommand(string[] args)
        {
            Constants.Messages.InvalidSubcommand(this);
        }
    }
}
