using ALNERIX.PackageEnums;

namespace ALNERIX.DTOs
{
    /// <summary>
    /// What every package says of itself in its vpk-info.json (the keys are these property names).
    /// </summary>
    public class VPackageCore
    {
        public Guid? Id { get; set; }
        public string? Name { get; set; }
        public string? PackageId { get; set; }
        public string? Version { get; set; }
        public string? DeveloperName { get; set; }
        public string? DeveloperId { get; set; }
        public string? ServerId { get; set; }
        public string? BuildDate { get; set; }
        public string? Description { get; set; }
        public List<string>? Tags { get; set; }
        public List<VPACK_META_TARGET_PLATFORMS>? TargetPlatforms { get; set; }
        public ZALNERIX_PACKAGE_TYPE Type { get; set; }
        public string? Path { get; set; }
        public string? InstallArgs { get; set; }

        /// <summary>
        /// Sets every property to null (or its default), so that the object matches anything as a filter.
        /// </summary>
        public void ResetProperties()
        {
            foreach (var property in GetType().GetProperties().Where(p => p.CanWrite))
            {
                property.SetValue(this, null);
            }
        }
    }
}
