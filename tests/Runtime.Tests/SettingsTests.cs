/*
 * Sets display, emulator and image settings on a started RuntimeVXL. It then checks that each
 * getter, and in places the raw vxl_state_t, returns either the value that was set or the value
 * the runtime limits it to.
 */
using Sollarex;
using Xunit;

namespace Runtime.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void DisplaySettings_ReachTheStateAndReadBack()
        {
            using Display display = new Display();
            RuntimeVXL vx = display.Vx;

            // By default all three aspect values are 2.5.
            Assert.Equal(new[] { 2.5f, 2.5f, 2.5f }, vx.GetAspectRatio());
            vx.SetAspectRatio(2, 2, 1);
            Assert.Equal(new[] { 2f, 2f, 1f }, vx.GetAspectRatio());

            vx.SetRPMValue(5000);
            // 5000 is above the limit: both the RPM value and the maximum read 1200, while the
            // state's rpm is 900.
            Assert.Equal((1200, 1200, 900), (vx.GetRPMValue(), vx.GetRPMMaxValue(), vx.GetVxlState().rpm));
            vx.SetRPMValue(600);
            Assert.True(vx.SetDisplay3D());
            // SetDisplay3D puts the 600 that was set into the state. SetDisplay2D, just below,
            // sets the state's rpm to 0.
            Assert.Equal(600, vx.GetVxlState().rpm);
            Assert.True(vx.SetDisplay2D(1));
            Assert.Equal(0, vx.GetVxlState().rpm);

            vx.SetGamma(1.8f);
            vx.SetDensity(3);
            vx.SetDitherMode(1);
            vx.SetTextureFilterMode(1);
            vx.SetCentralRotationOffset(90);
            Assert.Equal((1.8f, 3f, 1, 1, 90), (vx.GetGamma(), vx.GetDensity(), vx.GetDitherMode(), vx.GetTextureFilterMode(), vx.GetCentralRotationOffset()));
            // The offset is kept in 1/65536 of a turn: 90 × 65536 / 360 = 16384.
            Assert.Equal(16384, vx.GetVxlState().rotoffs16);
        }

        [Fact]
        public void CentralRotationOffset_ReadsAWholeDegreeBackAsSet()
        {
            using Display display = new Display();

            display.Vx.SetCentralRotationOffset(100);
            // 100 degrees is about 18204.4 of those units, which is not a whole number. This
            // checks that reading back still gives exactly 100.
            Assert.Equal(100, display.Vx.GetCentralRotationOffset());
        }

        [Fact]
        public void EmulatorCameraAndWindow()
        {
            using Display display = new Display();
            RuntimeVXL vx = display.Vx;

            // Each emulator setter returns the value it took.
            Assert.Equal(0.3f, vx.SetEmulatorHorizontalAngle(0.3f));
            Assert.Equal(-0.2f, vx.SetEmulatorVerticalAngle(-0.2f));
            Assert.Equal(2f, vx.SetEmulatorDistance(2f));
            Assert.Equal((0.3f, -0.2f, 2f), (vx.GetEmulatorHorizontalAngle(), vx.GetEmulatorVerticalAngle(), vx.GetEmulatorDistance()));
            // By default the window is 0, 0, 1024, 1080. SetEmuWindowPos changes the first two
            // values and SetEmuWindowRes the last two.
            Assert.Equal(new[] { 0, 0, 1024, 1080 }, vx.GetEmuWindowInfo());
            vx.SetEmuWindowPos(40, 30);
            vx.SetEmuWindowRes(800, 600);
            Assert.Equal(new[] { 40, 30, 800, 600 }, vx.GetEmuWindowInfo());
            Assert.True(vx.IsLedWinFocused());
        }

        [Fact]
        public void LoadImg2Tile_LoadsAPicture()
        {
            using Display display = new Display();
            // A binary PPM, 2 pixels wide and 1 high, with a red pixel then a blue one after the
            // 11-byte header.
            File.WriteAllBytes("tile.ppm", [.. "P6\n2 1\n255\n"u8.ToArray(), 255, 0, 0, 0, 0, 255]);
            tiletype tile = new tiletype();

            Assert.Equal(1, display.Vx.LoadImg2Tile("tile.ppm", ref tile));
            // A pitch of 8 is 2 pixels at 4 bytes each.
            Assert.Equal((2, 1, 8), ((int)tile.width, (int)tile.height, (int)tile.pitch));
            // A missing file returns 0, and as the draw below shows, the tile loaded earlier stays
            // usable.
            Assert.Equal(0, display.Vx.LoadImg2Tile("none.ppm", ref tile));

            display.Frame(vx => vx.ScreenDrawTile(ref tile, 5, 5));
            // Drawn at 5,5, the tile puts red at 5,5 and blue at 6,5.
            Assert.Equal((0xFF0000, 0x0000FF), (display.Pixel(5, 5), display.Pixel(6, 5)));
        }
    }
}
