/*
 * Prints the runtime version stored under the IAppSettings registry key path, and the runtime path
 * when -path is passed as a registered option. A missing value shows as "Not Detected/Registered",
 * and a null from GetValue prints as empty text.
 */
using ALNERIX.Interfaces;
using ALNERIX.PackageEnums;

namespace ALNERIX.Commands
{
    public class VersionRuntimeCommand : ICommand
    {
        private readonly IRegistryService _registryService;
        private readonly IAppSettings     _appSettings;

        public string Description => "Recalls the ZALNERIX Runtime Version - based on the registry";
        public Dictionary<string, ICommand> Subcommands { get; } = new();

        public VersionRuntimeCommand(IAppSettings appSettings, IRegistryService registryService, Dictionary<string, CommandOption> options)
        {
            _appSettings = appSettings;
            _registryService = registryService;
            Options = options;
        }

        public Dictionary<string, CommandOption> Options { get; set; }

        public void Execute(string[] args)
        {
            // A value that is present costs two registry lookups: ValueExists, then GetValue.
            string version = _registryService.ValueExists(_appSettings.ZALNERIXRegKeyPath, ZALNERIX_REGISTRY_NAMES.ZALNERIX_RUNTIME_VERSION.ToString())
                ? _registryService.GetValue(_appSettings.ZALNERIXRegKeyPath, ZALNERIX_REGISTRY_NAMES.ZALNERIX_RUNTIME_VERSION.ToString())
                : "Not Detected/Registered";

            var path = "";
            // Repeating -path only re-reads the same value. If Options is null or lacks "-path",
            // path stays "" and the last output is " \n".
            foreach (var arg in args)
            {
                if (Options != null && Options.ContainsKey(arg.ToLower()))
                {
                    if (arg.ToLower() == "-path")
                        path = _registryService.ValueExists(_appSettings.ZALNERIXRegKeyPath, ZALNERIX_REGISTRY_NAMES.ZALNERIX_RUNTIME_PATH.ToString())
                            ? _registryService.GetValue(_appSettings.ZALNERIXRegKeyPath, ZALNERIX_REGISTRY_NAMES.ZALNERIX_RUNTIME_PATH.ToString())
                            : "Not Detected/Registered";
                }
            }

            Theme.WriteHead("ZALNERIX Runtime Version: ");
            Theme.Write($"{version ?? ""}");

            // The leading space separates the path from the version on the same output line.
            Theme.WriteSub($" {path}\n");
        }
    }
}
