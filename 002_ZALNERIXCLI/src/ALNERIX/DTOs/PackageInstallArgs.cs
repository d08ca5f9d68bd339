using ALNERIX.PackageEnums;

namespace ALNERIX.DTOs
{
    /// <summary>
    /// The install args of a package: [shortcut=exe|zalnerix,N] (N = the launch parameter the shortcut uses).
    /// </summary>
    public class PackageInstallArgs
    {
        public int LaunchParam { get; set; }
        public VPACK_INSTALL_ARGS_SHORTCUTS_VALUES ShortCutType { get; set; } = VPACK_INSTALL_ARGS_SHORTCUTS_VALUES.VPACK_INSTALLERARGS_SHORTCUTS_NULL;
    }
}
