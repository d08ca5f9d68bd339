namespace ALNERIX.PackageEnums
{
    /// <summary>
    /// Sollarex Paths Enums.
    /// </summary>
    public enum ZALNERIX_PATHS
    {
        /// <summary>
        /// There are no explicit values, so the members are numbered 0 to 9 in declaration order.
        /// Inserting a member shifts every later value. None of these members carries an
        /// EnumStringValue.
        /// </summary>
        ZALNERIX_PACKAGES_PATH,             // Path to location where packages will be cached and processed.
        ZALNERIX_APPLICATIONS_PATH,         // Path to location where applications will be installed.
        ZALNERIX_INSTALL_PATH,              // Path to location where Sollarex Install was initially installed.
        ZALNERIX_LIGHTHOUSE_PATH,           // Path to LightHouse Firmware Dir
        ZALNERIX_MEDIA_PATH,                // Path to location where media will be installed.
        ZALNERIX_RUNTIME_PATH,              // Path to location where LedHost.dll and LedWin.dll are installed
        ZALNERIX_SDK_PATH,                  // Path to location where Voxie SDK DLLs are installed
        ZALNERIX_SHARED_ASSETS_PATH,        // Path to location where optional shared assets are installed.
        ZALNERIX_UTILITIES_PATH,            // Path to location where optional utilities are installed.
        ZALNERIX_SHORTCUTS_PATH,            // Path to location where shortcuts will be installed. (Start Menu or Desktop location)
    }
}
