/*
 * Reads and writes ZALNERIX_PATHS entries in the registry and finds a file's path by name.
 */
using ALNERIX.PackageEnums;

namespace ALNERIX.Interfaces
{
    public interface IPathsService
    {
        string GetPathFromReg(ZALNERIX_PATHS pathType);
        int SetPathToReg(ZALNERIX_PATHS pathType, string path);
        string FindPathFromZALNERIXFile(string fileName, bool alwaysLookLocalFirst);
    }
}
