namespace ALNERIX.PackageEnums
{
    /// <summary>
    /// ZALNERIX Package Paths 
    /// </summary>
    public enum ZALNERIX_PACKAGES_PATHS
    {
        /// <summary>
        /// The values are implicit in declaration order: ARCHIVE 0, QUEUED 1, CACHE 2, DOWNLOADS 3.
        /// </summary>
        [EnumStringValue("archive")]
        ARCHIVE,        // where atomized remnants of updated packages go
        
        [EnumStringValue("queued")]
        QUEUED,         // all subdirs are installed to target dir then removed. no events are fired for installation success/failure. consumption has no downloaded mem stream. contents are .vpk or .vpk-y
        
        [EnumStringValue("cache")]
        CACHE,          // where ready-to-install packages go. a launch event is fired when package is ready to install 
        
        /// <summary>
        /// The member is DOWNLOADS but its string is the singular download.
        /// </summary>
        [EnumStringValue("download")]       // parent folder for downloads subdirs; empty once processing is complete without terminating errors; contents are .bytes or .vpk-y; contents could includes prefixed downloads that failed checksum 
        DOWNLOADS
    }
}
