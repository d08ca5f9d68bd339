/*
 * Prints the CLI version built from the major, minor and build numbers in the app settings. With
 * the -path option it also prints the file path of the running process's main module. Options is
 * the table passed in by the caller, and the argument loop acts only on -path among its keys.
 */
using System.Diagnostics;
using ALNERIX.DTOs;
using ALNERIX.Interfaces;

namespace ALNERIX.Commands
{
    public class VersionCliCommand: ICommand
    {
        private readonly IAppSettings _appSettings;

        public VersionCliCommand(IAppSettings appSettings, Dictionary<string, CommandOption> options)
        {
            _appSettings = appSettings;
            Options = options;
        }

        public string Description => "Returns the ZALNERIX CLI Version";
        public Dictionary<string, ICommand> Subcommands { get; } = new Dictionary<string, ICommand>();
        public void Execute(string[] args)
        {
            bool pathFlag = false;

            foreach (string arg in args)
            {
                // Arguments are lowercased before the lookup, so "-PATH" also matches. Other
                // listed options such as -report pass the check but change nothing here.
                if (Options != null && Options.ContainsKey(arg.ToLower()))
                {
                    if (arg.ToLower() == "-path")
                    {
                        pathFlag = true;
                    }
                }
            }
            Theme.WriteHead("Sollarex ZALNERIX CLI Version: ");
            Theme.Write($"{_appSettings.CLIVersionMajor}.{_appSettings.CLIVersionMinor}.{_appSettings.CLIVersionBuild} ");
            // The version ends with a space, so the path follows on the same line; a newline is
            // written only in this branch.
            if (pathFlag)
            {
                Theme.WriteSub(Process.GetCurrentProcess().MainModule.FileName + "\n");
            }
        }

        public Dictionary<string, CommandOption> Options { get; set; }
    }
}
