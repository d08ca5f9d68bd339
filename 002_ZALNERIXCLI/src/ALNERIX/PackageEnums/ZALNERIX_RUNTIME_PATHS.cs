namespace ALNERIX.PackageEnums {
    /// <summary>
    /// Folder names come from the attribute, so renaming a member does not move its folder.
    /// </summary>
    public enum ZALNERIX_RUNTIME_PATHS
    {
        [EnumStringValue("profiles")]
        PROFILES            = 0,        // used for preloading media and applications with LedWin.dll    
    }
}
