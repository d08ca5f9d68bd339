using Sollarex;

namespace VX_SDK
{
    // Version of this bridge, as the interface declares it
    public static class VXU_VERSION_NUMBERS
    {
        /// <summary>
        /// These are const copies, compiled into every assembly that reads them, so callers must be
        /// rebuilt when the bridge numbers change.
        /// </summary>
        public const int VXU_MAJOR_VERSION = VXUB_Interface_Version.VXU_BRIDGE_MAJOR;
        public const int VXU_MINOR_VERSION = VXUB_Interface_Version.VXU_BRIDGE_MINOR;
        public const int VXU_REVISION_VERSION = VXUB_Interface_Version.VXU_BRIDGE_BUILD;
    }

    // Clipping shapes of the disc renderer
    public enum VX_CLIP_SHAPE : int
    {
        /// <summary>
        /// The values are the ints handed to native code, so renumbering any member breaks the
        /// native side.
        /// </summary>
        VX_CLIP_SHAPE_CIRCLE = 0,
        VX_CLIP_SHAPE_SQR90 = 0x20,
        VX_CLIP_SHAPE_SQR180 = 0x21,
        VX_CLIP_SHAPE_SQR270 = 0x22,
        VX_CLIP_SHAPE_SQR360 = 0x23
    }

    // Coordinate system LedWin reports the space nav in
    public enum VX_NAV_COORDINATE_SYSTEM : int
    {
        VX_NAV_COORDINATE_SYSTEM_CENTRE_OF_LED = 0
    }

    // On-screen report panels LedWin draws
    public enum LW_REPORTS : int
    {
        LW_REPORT_KEYBOARD = 0,
        LW_REPORT_MOUSE = 1,
        LW_REPORT_SPACE_NAV = 2,
        LW_REPORT_VOXIE_WIND = 3,
        LW_REPORT_VXL_STATE = 4,
        LW_REPORT_VOXIE_FRAME = 5,
        LW_REPORT_VPS = 6,
        LW_REPORT_JOYSTICK = 7
    }
}
