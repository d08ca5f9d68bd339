/*
 * File kinds for media in package metadata. Most map through EnumStringValue to a dotted
 * extension; null is -1 and other is 6.
 */
namespace ALNERIX.PackageEnums
{
    /// <summary>
    /// Media File Type Enumeration Values (META DATA file)
    /// </summary>
    public enum VPACK_META_MEDIA_FILE_TYPES
    {
        [EnumStringValue("null")]
        VPACK_META_MEDIA_FILE_NULL      = -1,

        [EnumStringValue(".fbx")]
        VPACK_META_MEDIA_FILE_FBX       =  0,

        [EnumStringValue(".obj")]
        VPACK_META_MEDIA_FILE_OBJ       =  1,

        [EnumStringValue(".glb")]
        VPACK_META_MEDIA_FILE_GLB       =  2,

        [EnumStringValue(".gltf")]
        VPACK_META_MEDIA_FILE_GLTF      =  3,

        [EnumStringValue(".zip")]
        VPACK_META_MEDIA_FILE_ZIP       =  4,

        /// <summary>
        /// Unlike the other entries, this text is a whole file-name suffix rather than a bare
        /// extension, so it cannot be compared the same way as ".fbx" and the rest.
        /// </summary>
        [EnumStringValue("vxcart.png")]
        VPACK_META_MEDIA_FILE_VOXATRON_CART = 5,

        [EnumStringValue("other")]
        VPACK_META_MEDIA_FILE_OTHER     =  6 
    }
}
