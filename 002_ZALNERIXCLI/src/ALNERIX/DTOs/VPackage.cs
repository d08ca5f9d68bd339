namespace ALNERIX.DTOs
{
    /// <summary>
    /// A package file (.vpk, .zip or .tar.gz).
    /// </summary>
    public class VPackage : VPackageCore
    {
        public long? Size { get; set; }
        public string? Hash { get; set; }
    }
}
