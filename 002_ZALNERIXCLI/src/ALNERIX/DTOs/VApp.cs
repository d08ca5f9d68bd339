using ALNERIX.PackageEnums;

namespace ALNERIX.DTOs
{
    /// <summary>
    /// An application package, or its installed folder.
    /// </summary>
    public class VApp : VPackageCore
    {
        public List<VLaunchParams>? LaunchParams { get; set; }
        public List<VPACK_META_CONTROL_TYPES>? ValidControls { get; set; }
        public string? ExecutableFile { get; set; }
    }
}
