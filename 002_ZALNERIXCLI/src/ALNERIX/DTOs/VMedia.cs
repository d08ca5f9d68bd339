using ALNERIX.PackageEnums;

namespace ALNERIX.DTOs
{
    /// <summary>
    /// A media package, or its installed folder.
    /// </summary>
    public class VMedia : VPackageCore
    {
        public List<VLaunchParams>? LaunchParams { get; set; }
        public List<VPACK_META_MEDIA_FILE_TYPES>? MediaFileTypes { get; set; }
        public VPACK_META_MEDIA_VIEWER_TYPES? DefaultViewer { get; set; }
    }
}
