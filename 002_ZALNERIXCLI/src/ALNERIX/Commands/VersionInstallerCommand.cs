/*
 * Reports the installed installer version, read from the registry key path in IAppSettings, plus
 * the install path when a registered -path option is passed. Each missing registry value prints as
 * "Not Detected/Registered". Output goes through Theme: the heading, then the version, then the
 * path and a newline.
 */
using ALNERIX.Interfaces;
using ALNERIX.PackageEnums;

namespace ALNERIX.Commands
{
    public class VersionInstallerCommand : ICommand
    {
        private readonly IRegistryService _registryService;
        private readonly IAppSettings     _appSettings;

        public string Description => "Recalls the current ZALNERIX Installer Version - based on the registry";
        public Dictionary<string, ICommand> Subcommands { get; } = new();

        public VersionInstallerCommand(IAppSettings appSettings, IRegistryService registryService, Dictionary<string, CommandOption> options)
        {
            _appSettings = appSettings;
            _registryService = registryService;
            Options = options;
        }

        public Dictionary<string, CommandOption> Options { get; set; }

        public void Execute(string[] args)
        {
            // ValueExists is checked first, so an absent value becomes the fallback text without
            // calling GetValue.
            string version = _registryService.ValueExists(_appSettings.ZALNERIXRegKeyPath, ZALNERIX_REGISTRY_NAMES.ZALNERIX_ENVIRONMENT_INSTALLER_VERSION.ToString())
                ? _registryService.GetValue(_appSettings.ZALNERIXRegKeyPath, ZALNERIX_REGISTRY_NAMES.ZALNERIX_ENVIRONMENT_INSTALLER_VERSION.ToString())
                : "Not Detected/Registered";

            var path = "";
            foreach (var arg in args)
            {
                // An argument counts only if its lowercased form is an Options key and equals
                // -path. With args ["-PATH"] and a "-path" key, the path is read. Anything else
                // leaves path empty, so the output ends " \n".
                if (Options != null && Options.ContainsKey(arg.ToLower()))
                {
                    if (arg.ToLower() == "-path")
                        path = _registryService.ValueExists(_appSettings.ZALNERIXRegKeyPath, ZALNERIX_REGISTRY_NAMES.ZALNERIX_ENVIRONMENT_INSTALL_PATH.ToString())
                            ? _registryService.GetValue(_appSettings.ZALNERIXRegKeyPath, ZALNERIX_REGISTRY_NAMES.ZALNERIX_ENVIRONMENT_INSTALL_PATH.ToString())
                            : "Not Detected/Registered";
                }
            }

            Theme.WriteHead("Sollarex ZALNERIX Installer Version: ");
            Theme.Write($"{version ?? ""}");

            Theme.WriteSub($" {path}\n");
        }
    }
}
