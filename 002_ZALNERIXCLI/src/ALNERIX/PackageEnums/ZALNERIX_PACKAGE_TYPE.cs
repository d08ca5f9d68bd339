namespace ALNERIX.PackageEnums
{
    public enum ZALNERIX_PACKAGE_TYPE
    {
        /// <summary>
        /// Error, unknown and null carry no EnumStringValue; only the real package types have a
        /// string.
        /// </summary>
        PACKAGE_ERROR                       = -2,
        
        PACKAGE_UNKNOWN                     = -1,       // returned from GetType when the vpk is corrupted
        
        PACKAGE_NULL                        =  0,       // default state; only used when initializing ZALNERIX-CLI Package
        
        /// <summary>
        /// The real package types are all positive, so a value above 0 is a named type.
        /// </summary>
        [EnumStringValue("application")]
        PACKAGE_APP                         =  1,       // standard app

        [EnumStringValue("media")]
        PACKAGE_MEDIA                       =  2,       // standard media

        [EnumStringValue("system")]
        PACKAGE_SYSTEM                      =  3,       // to be used when configuring the Sollarex system only

        [EnumStringValue("lighthouse")]
        PACKAGE_LIGHTHOUSE                  =  4,       // used when configuring or resetting a Sollarex LightHouse only
    }
}
