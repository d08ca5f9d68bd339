/*
 * Viewer kinds a media package can name in metadata, each mapped through EnumStringValue to a
 * lowercase text. Null is -1 and none is 0.
 */
namespace ALNERIX.PackageEnums
{
    /// <summary>
    /// Media Viewer Type Enumeration Values (META DATA file)
    /// </summary>
   public enum VPACK_META_MEDIA_VIEWER_TYPES
    {
        [EnumStringValue("null")] 
        VPACK_META_MEDIA_VIEWER_NULL       = -1,

        [EnumStringValue("none")]
        VPACK_META_MEDIA_VIEWER_NONE       =  0,

        [EnumStringValue("modelview")]
        VPACK_META_MEDIA_VIEWER_MODELVIEW  =  1,

        [EnumStringValue("ledhost")]
        VPACK_META_MEDIA_VIEWER_LEDHOST    =  2,

        [EnumStringValue("voxatron")]
        VPACK_META_MEDIA_VIEWER_VOXATRON   =  3
    }
}
