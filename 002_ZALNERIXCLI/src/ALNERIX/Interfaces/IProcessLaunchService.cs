/*
 * Launches apps or media with optional arguments. The default item index is -1 for apps but 0 for
 * media.
 */
using ALNERIX.DTOs;

namespace ALNERIX.Interfaces
{
    public interface IProcessLaunchService
    {
        string LaunchApp(VApp app, string[] args = null, int launchParamItemIndex = -1, bool useShell = true);
        string LaunchMedia(VMedia media, string[] args = null, int launchParamItemIndex = 0, bool useShell = true);
    }
}
