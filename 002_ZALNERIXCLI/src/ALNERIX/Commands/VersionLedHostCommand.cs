/*
 * Creates an ILedHostService instance, optionally at a given path, and prints LedHost.dll's
 * version, optionally with its resolved path and a status report. One pass over the arguments
 * splits them into registered flags and a candidate DLL path before the service is created.
 * Version, path and report are read only after that. A zero handle prints nothing, and any
 * exception is printed as a load error rather than propagated.
 */
using ALNERIX.Interfaces;
using Sollarex;

namespace ALNERIX.Commands
{
    public class VersionLedHostCommand : ICommand
    {
        private readonly ILedHostService _ledHostService;

        public string Description => "Queries LedHost.dll for its build version";
        public Dictionary<string, ICommand> Subcommands { get; } = new();

        public VersionLedHostCommand(ILedHostService ledHostService, Dictionary<string, CommandOption> options)
        {
            _ledHostService = ledHostService;
            Options = options;
        }

        public void Execute(string[] args)
        {
            var  path = "";
            bool report = false;
            bool getpath = false;

            string pathToLedHost = null;
            foreach ( var arg in args )
            {
                if (Options != null && Options.ContainsKey(arg.ToLower()))
                {
                    if ( arg.ToLower() == "-path" ) getpath = true;
                    if ( arg.ToLower() == "-report" ) report = true;
                }
                else
                {
                    // Non-option arguments that PathUtils.IsValidPath accepts become the DLL path.
                    // With several, the last one wins; with none, null is passed.
                    if (PathUtils.IsValidPath(arg))
                        pathToLedHost = arg;
                }
            }

            try
            {
                // A fresh default vxl_state_t is passed on every run.
                _ledHostService.CreateInstance(new vxl_state_t(), pathToLedHost);
                if ( getpath ) path = _ledHostService.LedHostPath;
                if (_ledHostService.GetHandle() != IntPtr.Zero)
                {
                    Theme.WriteHead("LedHost.dll Version: ");
                    Theme.Write($"{_ledHostService.GetVersion() ?? ""}");

                    Theme.WriteSub($" {path}\n");
                    
                    if ( report ) _ledHostService.StatusReport();
                }
            }
            catch (Exception e)
            {
                Theme.WriteErrorLine($"Error loading LedHost.dll: {e.Message}");
            }
        }

        public Dictionary<string, CommandOption> Options { get; set; }
    }
}
