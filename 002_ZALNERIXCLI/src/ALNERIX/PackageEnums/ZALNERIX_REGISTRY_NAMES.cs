namespace ALNERIX.PackageEnums
{
    /// <summary>
    /// ZALNERIX Registry Enumeration of Key Names
    /// </summary>
    public enum ZALNERIX_REGISTRY_NAMES
    {
        /// <summary>
        /// There are no explicit values or string attributes, so the members are numbered 0 to 10
        /// in declaration order.
        /// </summary>
        ZALNERIX_ENVIRONMENT_INSTALL_PATH,              // Path to location where Sollarex Install was initially installed.

        /// <summary>
        /// Each version entry follows its path entry. This order differs from ZALNERIX_PATHS, so
        /// the two enums' numeric values do not match: RUNTIME_PATH is 2 here and 5 there.
        /// </summary>
        ZALNERIX_ENVIRONMENT_INSTALLER_VERSION,         // Version of the currently installed ZALNERIX Environment Installer Package
        
        ZALNERIX_RUNTIME_PATH,                          // Path to location where LedHost.dll and LedWin.dll are installed
        
        ZALNERIX_RUNTIME_VERSION,                       // Version of the currently installed Sollarex Runtime (aka host-win-x64 one-runtime-installer)

        ZALNERIX_SDK_PATH,                              // Path to location where Voxie SDK DLLs are installed

        ZALNERIX_SDK_VERSION,                           // Version of the currently installed Voxie SDK (aka sdk/Master/voxsdkbuild.txt)

        ZALNERIX_SHARED_ASSETS_PATH,                    // Path to location where optional shared assets are installed.

        ZALNERIX_UTILITIES_PATH,                        // Path to location where optional utilities are installed.

        ZALNERIX_APPLICATIONS_PATH,                     // Path to location where applications will be installed.
        
        ZALNERIX_MEDIA_PATH,                            // Path to location where media will be installed.
        
        ZALNERIX_SHORTCUTS_PATH                         // Path to location where shortcuts will be installed. (Start Menu or Desktop location)
    }
}
