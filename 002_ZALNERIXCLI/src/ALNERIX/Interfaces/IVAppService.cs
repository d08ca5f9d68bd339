/*
 * Removes installed apps, and finds them, the first match or all, by an optional VApp filter.
 */
using ALNERIX.DTOs;

namespace ALNERIX.Interfaces
{
    public interface IVAppService
    {
        string Remove(VApp package);
        VApp FindFirstInstalledApp(VApp filter = null);
        Dictionary<string, VApp> SearchInstalledApps(VApp filter = null, bool onefile = false);
    }
}
