namespace ALNERIX.PackageEnums
{
    public enum ZALNERIX_PACKAGE_FILE_NAMES
    { 
        /// <summary>
        /// The extension and data folder strings begin with a dot; the metadata file name does not.
        /// </summary>
        [EnumStringValue(".vpk")]
        VPACK_FILE_EXTENSION,           // archive file 
        
        [EnumStringValue("vpk-info.json")]
        VPACK_METADATA_FILE,            // metadata file 
        
        [EnumStringValue(".vpk-data")]
        VPACK_METADATA_FOLDER,          // folder with program data 
    }     
}
