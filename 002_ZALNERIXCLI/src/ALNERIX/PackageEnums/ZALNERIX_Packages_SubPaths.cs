namespace ALNERIX.PackageEnums
{
    /// <summary>
    /// ZALNERIX Package Paths 
    /// </summary>
    public enum ZALNERIX_PACKAGES_DOWNLOADS_SUB_PATHS
    {
        /// <summary>
        /// The strings are lowercase; INPROGRESS is 0 and INCOMPLETE is 1.
        /// </summary>
        [EnumStringValue("inprogress")]
        INPROGRESS,     // The current downloaded file in (not moved yet) ; may be reusable but should not overwrite a queued or /downloads package
        
        [EnumStringValue("incomplete")]
        INCOMPLETE      // Clears whenever a new download occurs ; files in it should be deleted in these cases and one final time on startup of the voxie app
    }
}
