using ALNERIX.DTOs;

namespace ALNERIX.Interfaces
{
    public interface IProcessLaunchService
    {
        string LaunchApp(VApp app, string[] args = null, int monitor = -1, bool validate = true);
        string LaunchMedia(VMedia media, string[] args = null, int monitor = 0, bool validate = true);
    }
}
