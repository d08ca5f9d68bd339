/*
 * Read-only settings: the registry key path, the CLI version parts and a shortcut flag.
 */
namespace ALNERIX.Interfaces
{
    public interface IAppSettings
    {
        string ZALNERIXRegKeyPath { get; }
        
        int CLIVersionMajor { get; }
        int CLIVersionMinor { get; }
        int CLIVersionBuild { get; }
        bool CreateContentShortcuts { get; }
    }
}
