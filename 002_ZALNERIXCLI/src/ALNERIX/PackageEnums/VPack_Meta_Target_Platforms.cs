/*
 * Target platforms named in package metadata, each with its text through EnumStringValue.
 */
namespace ALNERIX.PackageEnums {
    /// <summary>
    /// Target Platform Enumeration Values (META DATA file)
    /// </summary>
    public enum VPACK_META_TARGET_PLATFORMS
    {
        /// <summary>
        /// Here custom is 0 and null is 1, unlike the other VPACK enums, where null is -1.
        /// </summary>
        [EnumStringValue("custom")]
        VPACK_META_TARGET_CUSTOM    =  0,

        [EnumStringValue("null")]
        VPACK_META_TARGET_NULL      =  1,

        [EnumStringValue("any")]
        VPACK_META_TARGET_ANY       =  2,

        [EnumStringValue("VX2")]
        VPACK_META_TARGET_VX2       =  3,

        [EnumStringValue("VX2XL")]
        VPACK_META_TARGET_VX2XL     =  4
    }
}
