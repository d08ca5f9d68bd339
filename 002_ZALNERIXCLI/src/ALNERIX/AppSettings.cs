/*
 * Supplies the CLI's fixed settings: a registry key path, content shortcuts turned on, and version
 * parts from the assembly version, else 1.0.0.
 */
using ALNERIX.Interfaces;

namespace ALNERIX;

public class AppSettings : IAppSettings
{
    private readonly Version _version = typeof(AppSettings).Assembly.GetName().Version ?? new Version(1, 0, 0);

    public string ZALNERIXRegKeyPath => @"HKEY_CURRENT_USER\Software\Sollarex\ZALNERIX";

    public int CLIVersionMajor => _version.Major;
    public int CLIVersionMinor => _version.Minor;
    public int CLIVersionBuild => _version.Build;
    public bool CreateContentShortcuts => true;
}
