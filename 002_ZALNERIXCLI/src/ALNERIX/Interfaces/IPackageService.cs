/*
 * Installs a package chosen by search pattern, or all queued packages, with output and test-only
 * switches. It also matches packages against a filter and locates package files.
 */
using ALNERIX.DTOs;

namespace ALNERIX.Interfaces
{
    public interface IPackageService
    {
        string InstallPackage(string packageSearchPattern, bool showOutput, bool testOnly);
        string InstallAllQueuedPackages(bool showOutput, bool testOnly);
        bool MatchesVPackageCoreFilter(VPackageCore packageToTest, VPackageCore filter);
        Dictionary<string, string> ListAllPackagesLocallyByPathFiltered(string fileExtensionFilter = null, string[] searchFolderFilter = null);
        string FindFirstPackagePath(string path);
    }
}
