namespace ALNERIX.DTOs
{
    /// <summary>
    /// A launch parameter as the LaunchParams list of vpk-info.json holds it (every value a string).
    /// </summary>
    public class VLaunchParams_Str : VLaunchParams
    {
    }
}
