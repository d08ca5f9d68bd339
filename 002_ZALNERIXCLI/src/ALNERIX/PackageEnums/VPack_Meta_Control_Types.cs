/*
 * Input-device kinds named in package metadata, each mapped through EnumStringValue to its text.
 * Null is -1, none is 0, and the devices run from 1 to 6.
 */
namespace ALNERIX.PackageEnums {
    /// <summary>
    /// Control Enumeration Values (META DATA file)
    /// </summary>
    public enum VPACK_META_CONTROL_TYPES
    {
        [EnumStringValue("null")]
        VPACK_META_CONTROL_NULL   = -1,

        [EnumStringValue("none")]
        VPACK_META_CONTROL_NONE   =  0,

        [EnumStringValue("keyboard")]
        VPACK_META_CONTROL_KEYBOARD = 1,

        [EnumStringValue("mouse")]
        VPACK_META_CONTROL_MOUSE = 2,

        /// <summary>
        /// The attribute text "spacemouse" differs from the member name, so text and name are not
        /// interchangeable here.
        /// </summary>
        [EnumStringValue("spacemouse")]
        VPACK_META_CONTROL_SPACENAV = 3,

        [EnumStringValue("gamepad")]
        VPACK_META_CONTROL_GAMEPAD = 4,

        [EnumStringValue("vpen")]
        VPACK_META_CONTROL_VPEN = 5,

        /// <summary>
        /// Here too the text "leapmotion" differs from the member name.
        /// </summary>
        [EnumStringValue("leapmotion")]
        VPACK_META_CONTROL_LEAP = 6
    }
}
