using ALNERIX.DTOs;

namespace ALNERIX.Interfaces
{
    public interface IPackageService
    {
        string InstallPackage(string pathToPackage, bool isDev, bool shortcut);
        string InstallAllQueuedPackages(bool shortcut, bool copy);
        bool MatchesVPackageCoreFilter(VPackageCore packageToTest, VPackageCore filter);
        Dictionary<string, string> ListAllPackagesLocallyByPathFiltered(string fullPath = null, string[] filters = null);
        string FindFirstPackagePath(string path);
    }
}
