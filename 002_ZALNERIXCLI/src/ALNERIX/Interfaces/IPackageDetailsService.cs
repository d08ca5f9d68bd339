/*
 * Inspects a package at a path for its details, contents, type and validity. It builds VPackage,
 * VApp or VMedia objects from that path and formats each as a display string.
 */
using ALNERIX.DTOs;
using ALNERIX.PackageEnums;

namespace ALNERIX.Interfaces
{
    public interface IPackageDetailsService
    {
        Dictionary<string, object> GetPackageDetails(string path);
        Dictionary<string, long> GetPackageContents(string path);
        /// <summary>
        /// The result may be one of the negative ZALNERIX_PACKAGE_TYPE codes for an error or an
        /// unknown package.
        /// </summary>
        ZALNERIX_PACKAGE_TYPE GetPackageType(string path);
        bool IsPackageValid(string path, bool isDev = true);
        
        VPackage CreateVPackageFromPath(string path);
        VApp CreateVAppFromPath(string path);
        VMedia CreateVMediaFromPath(string path);

        string ShowAppInfo(VApp appInfo);
        string ShowPackageInfo(VPackage packageInfo);
        string ShowMediaInfo(VMedia mediaInfo);

        string GetPackageDetailAsString(string path, string detail);
    }
}
