/*
 * Defines the top-level "media" command. One options table lists help text, and each option is
 * tied by ApplicableSubCommands to some of the five subcommands: path, list, info, remove and run.
 * CommandBase.Execute picks the subcommand named by the first argument and passes it the rest. A
 * missing or unknown name falls through to ExecuteCommand, which reports an invalid subcommand.
 */
using ALNERIX.Interfaces;

namespace ALNERIX.Commands
{
    public class MediaCommand : CommandBase
    {
        public override string Description => "Manage installed media packs: their library path, info, removal, and opening them in their viewer";

        public override string Name => "media";

        public override Dictionary<string, ICommand> Subcommands { get; }

        public MediaCommand(IPathsService pathsService, IPackageDetailsService packageDetailsService, IVMediaService mediaService, IProcessLaunchService processLaunchService)
        {
            // The keys are labels shown in help, and nothing here parses them. An option can
            // belong to several subcommands: "-info" applies to both info and list.
            Options = new Dictionary<string, CommandOption>
                {
                    { "[path]", new CommandOption("the media library path to set", new List<string>{"path"}) },
                    { "-set", new CommandOption("sets a [path] to be used for the media library.", new List<string>{"path"}) },
                    { "-createdirs", new CommandOption("creates the MyMedia directory in the media library", new List<string>{"path"}) },
                    { "[dir] {GUID} packageid", new CommandOption("the media: its folder, {Id} or package id (*partofname* for wildcard)", new List<string>{"info", "remove", "run"}) },
                    { "-info", new CommandOption("shows the media info", new List<string>{"info", "list"}) },
                    { "-content", new CommandOption("shows the files of the media", new List<string>{"info"}) },
                    { "-detail", new CommandOption("shows the ZALNERIX info details", new List<string>{"info"}) },
                    { "[N]", new CommandOption("the launch parameters to use (index in LaunchParams)", new List<string>{"run"}) },
                    { "<arg>", new CommandOption("an extra argument handed to the viewer", new List<string>{"run"}) },
                };

            // Built after Options so that every subcommand holds this dictionary rather than
            // CommandBase's empty one. Each gets only the services it needs: path gets no package
            // details service, and only remove and run get the process launch service.
            Subcommands = new Dictionary<string, ICommand>
                {
                    { "path", new MediaPathCommand(pathsService, mediaService, Options) },
                    { "list", new MediaListCommand(pathsService, packageDetailsService, mediaService, Options) },
                    { "info", new MediaInfoCommand(pathsService, packageDetailsService, mediaService, Options) },
                    { "remove", new MediaRemoveCommand(pathsService, packageDetailsService, mediaService, processLaunchService, Options) },
                    { "run", new MediaRunCommand(pathsService, packageDetailsService, mediaService, processLaunchService, Options) }
                };
        }
    }
}
