namespace ALNERIX.PackageEnums
{
    /// <summary>
    /// ZALNERIX Media Paths 
    /// </summary>
    public enum ZALNERIX_MEDIA_PATHS
    {
        /// <summary>
        /// This is the only member, so its underlying value is 0.
        /// </summary>
        [EnumStringValue("MyMedia")]
        MYMEDIA,          // User installations of CLI and Voxie App always have this path
  
    }
}
