/*
 * Removes and finds installed media by an optional VMedia filter, and checks the MyMedia path,
 * creating it on request.
 */
using ALNERIX.DTOs;

namespace ALNERIX.Interfaces
{
    public interface IVMediaService
    {
        string Remove(VMedia package);
        VMedia FindFirstInstalledMedia(VMedia filter = null);
        Dictionary<string, VMedia> SearchInstalledMedia(VMedia filter = null, bool onefile = false);
        bool CheckAndCreateMyMediaPath(bool createPath);
    }
}
