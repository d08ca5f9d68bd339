/*
 * Creates an ILedWinService instance, from an explicit path when one is given, and prints
 * LedWin.dll's version with an optional path and status report. Flags are collected in one pass
 * before anything is created, so their order on the command line does not matter. Output appears
 * only when GetHandle is non-zero, and exceptions become an error line.
 */
using ALNERIX.Interfaces;

namespace ALNERIX.Commands
{
    public class VersionLedWinCommand : ICommand
    {
        private readonly ILedWinService _ledWinService;

        public string Description => "Queries LedWin.dll for its build version";
        public Dictionary<string, ICommand> Subcommands { get; } = new();

        public VersionLedWinCommand(ILedWinService ledWinService, Dictionary<string, CommandOption> options)
        {
            _ledWinService = ledWinService;
            Options = options;
        }

        public Dictionary<string, CommandOption> Options { get; set; }

        public void Execute(string[] args)
        {
            var  path = "";
            bool report = false;
            bool getpath = false;

            string pathToLedWin = null;
            foreach ( var arg in args )
            {
                // An argument matching an Options key is never taken as a path. Registered keys
                // other than -path and -report are accepted and ignored.
                if (Options != null && Options.ContainsKey(arg.ToLower()))
                {
                    if ( arg.ToLower() == "-path" ) getpath = true;
                    if ( arg.ToLower() == "-report" ) report = true;
                }
                else
                {
                    if (PathUtils.IsValidPath(arg))
                        pathToLedWin = arg;
                }
            }

            try
            {
                _ledWinService.CreateInstance(pathToLedWin);
                if ( getpath ) path = _ledWinService.LedWinPath;
                if (_ledWinService.GetHandle() != IntPtr.Zero)
                {
                    Theme.WriteHead("LedWin.dll Version: ");
                    Theme.Write($"{_ledWinService.GetVersion() ?? ""}");

                    Theme.WriteSub($" {path}\n");
                    
                    // The report runs after the version line, and its int result is unused.
                    if ( report ) _ledWinService.StatusReport();
                }
            }
            catch (Exception e)
            {
                Theme.WriteErrorLine($"Error loading LedWin.dll: {e.Message}");
            }
        }
    }
}
