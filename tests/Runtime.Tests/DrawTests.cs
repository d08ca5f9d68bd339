/*
 * Draws through RuntimeVXL inside a Display and reads the result from files left in the current
 * folder: frame.ply for voxels, LedWin.ppm for pixels of the view, and LedWin.txt for drawn text.
 * Most draw calls are kept by name in the Draws table, so one theory can check how many voxels
 * each call produces, and several entries can be combined into one frame.
 */
using Sollarex;
using Xunit;

namespace Runtime.Tests
{
    public class DrawTests
    {
        /// <summary>
        /// Each entry draws inside an already started frame. Entries that contain an Assert also
        /// check the call's return value: 1 for a drawn quad or sprite and -1 for a missing sprite
        /// file.
        /// </summary>
        private static readonly Dictionary<string, Action<RuntimeVXL>> Draws = new Dictionary<string, Action<RuntimeVXL>>
        {
            ["voxel"] = vx => { point3d p = new point3d(1, 2, 3); vx.DrawVoxel(ref p, 0xFF0000); },
            ["batch"] = vx => { point3d[] p = { new point3d(0, 0, 0), new point3d(1, 0, 0), new point3d(2, 0, 0) }; vx.DrawVoxelBatch(ref p, 3, 0x00FF00); },
            ["empty batch"] = vx => { point3d[] p = { }; vx.DrawVoxelBatch(ref p, 0, 0x00FF00); },
            ["coloured"] = vx => { point3d[] p = { new point3d(0, 0, 0), new point3d(1, 0, 0) }; int[] c = { 1, 2 }; vx.DrawVoxels(ref p, 2, ref c); },
            ["line"] = vx => { point3d a = new point3d(0, 0, 0), b = new point3d(4, 0, 0); vx.DrawLine(ref a, ref b, 7); },
            ["sphere"] = vx => { point3d p = new point3d(0, 0, 0); vx.DrawSphere(ref p, 0, 1, 7); },
            ["bulk spheres"] = vx => vx.DrawSphereBulk(new poltex[2], 0),
            ["counted spheres"] = vx => vx.DrawSphereBulkCnt(new poltex[3], 0, 2),
            ["polygon"] = vx => vx.DrawPolygon(new[] { new pol_t { x = 0 }, new pol_t { x = 2 }, new pol_t { y = 2 } }, 3, 7),
            ["quad"] = vx => { tiletype t = new tiletype(); point3d p = new point3d(0, 0, 0); Assert.Equal(1, vx.DrawQuad(ref t, ref p, 1, 1, 0, 0, 0, 7, 1, 1)); },
            ["mesh per voxel"] = vx => vx.DrawUntexturedMesh(Mesh(3), 3, null, 0, 0, 0),
            ["mesh batch"] = vx => vx.DrawUntexturedMesh(Mesh(3), 3, null, 0, -1, 0),
            ["mesh batches"] = vx => vx.DrawUntexturedMesh(Mesh(3), 3, null, 0, -2, 0),
            ["sprite"] = vx => { point3d p = new point3d(0, 0, 0); Assert.Equal(1, vx.DrawSprite("LedHost.ini", ref p, ref p, ref p, ref p, 7)); },
            ["missing sprite"] = vx => { point3d p = new point3d(0, 0, 0); Assert.Equal(-1, vx.DrawSprite("none.gif", ref p, ref p, ref p, ref p, 7)); },
            ["polar voxel"] = vx => vx.DrawPVox(10, 5, 16384, 9),
            ["polar box"] = vx => vx.DrawPBox(10, 0, 0, 20, 5, 8192, 1),
            ["polar text"] = vx => { tiletype t = new tiletype(); vx.DrawPText(ref t, 50, 0, 0, 8, 2, "AB C"); },
        };

        // x = 0, 1, 2...; the last one removed (col 0), as the mesh calls skip it
        private static poltex[] Mesh(int count)
        {
            // Every entry gets col 0xFFFFFF except the last, which gets col 0.
            poltex[] mesh = new poltex[count];
            for (int i = 0; i < count; i++)
                mesh[i] = new poltex { x = i, col = i < count - 1 ? 0xFFFFFF : 0 };
            return mesh;
        }

        [Theory]
        [InlineData("voxel", 1)]
        [InlineData("batch", 3)]
        [InlineData("empty batch", 0)]
        [InlineData("coloured", 2)]
        [InlineData("line", 5)]
        [InlineData("sphere", 1)]
        [InlineData("bulk spheres", 2)]
        [InlineData("counted spheres", 2)]
        [InlineData("polygon", 9)]
        [InlineData("quad", 12)]
        [InlineData("mesh per voxel", 3)]
        [InlineData("mesh batch", 2)]
        [InlineData("mesh batches", 2)]
        [InlineData("sprite", 1)]
        [InlineData("missing sprite", 0)]
        [InlineData("polar box", 8)]
        [InlineData("polar text", 3)]
        public void Drawing_ReachesTheDeviceAsVoxels(string draw, int voxels)
        {
            using Display display = new Display();

            display.Frame(Draws[draw]);

            // Counts the vertex lines in the exported PLY. A line from x 0 to 4 gives 5, and the
            // three-entry mesh gives 3 in mode 0 but 2 in modes -1 and -2. A missing sprite or an
            // empty batch gives 0.
            Assert.Equal(voxels, display.Voxels().Length);
        }

        [Fact]
        public void ExportPLY_WritesPositionsAndColours()
        {
            using Display display = new Display();

            // Combined delegates run in the order they were added, and the PLY lists voxels in
            // that order: the red voxel, the polar voxel, then the two coloured ones.
            display.Frame(Draws["voxel"] + Draws["polar voxel"] + Draws["coloured"]);

            Assert.Equal(new[] { "1 2 3 255 0 0", "-4.37114e-07 10 5 0 0 255", "0 0 0 0 0 255", "1 0 0 0 255 0" }, display.Voxels());
            // A RuntimeVXL that was never loaded returns 1 from ExportPLY.
            Assert.Equal(1, new RuntimeVXL().ExportPLY("unloaded.ply"));
        }

        [Fact]
        public void DrawQuad_BeforeLoadDrawsNothing()
        {
            tiletype t = new tiletype();
            point3d p = new point3d(0, 0, 0);

            Assert.Equal(-1, new RuntimeVXL().DrawQuad(ref t, ref p, 1, 1, 0, 0, 0, 7, 1, 1));
        }

        [Fact]
        public void ThreadedMesh_DrawsEachVoxelOnce()
        {
            using Display display = new Display();
            // Of the 25001 entries, 25000 get col 0xFFFFFF. Mode -3 must draw each x from 0 to
            // 24999 exactly once, in any order, which is why the values are sorted before
            // comparing.
            poltex[] mesh = Mesh(25001);

            display.Frame(vx => vx.DrawUntexturedMesh(mesh, mesh.Length, null, 0, -3, 0));

            string[] xs = display.Voxels().Select(v => v.Split(' ')[0]).ToArray();
            Assert.Equal(Enumerable.Range(0, 25000).Select(i => i.ToString()), xs.OrderBy(int.Parse));
        }

        [Fact]
        public void FrameEnd_RendersTheVolumeIntoTheEmulatorView_UnlessTheLedIsExclusive()
        {
            using Display display = new Display();
            Action<RuntimeVXL> centre = vx => { point3d p = new point3d(0, 0, 0); vx.DrawVoxel(ref p, 0xFF0000); };

            display.Frame(centre);
            Assert.Equal(0xFF0000, display.Pixel(512, 540));

            // With this flag set, the centre voxel no longer reaches pixel 512,540.
            // SetDisplay2D(0) brings it back even though the flag stays set.
            display.Vx.SetFlag((int)LW_FLAGS.LW_FLAG_EXCLUSIVE_LED, 1);
            display.Frame(centre);
            Assert.Equal(0, display.Pixel(512, 540));

            display.Vx.SetDisplay2D(0);
            display.Frame(centre);
            Assert.Equal(0xFF0000, display.Pixel(512, 540));
        }

        [Fact]
        public void Overlay_DrawsShapesAndTextOverTheView()
        {
            using Display display = new Display();

            display.Frame(vx =>
            {
                vx.ScreenDrawRectangleFill(10, 10, 20, 20, 0x00FF00);
                vx.ScreenDrawPix(30, 30, 0x0000FF);
                vx.LogToScreen(100, 200, "hello");
                vx.LogToScreenExt(100, 210, 0xFF0000, 0, "world");
            });

            Assert.Equal(0x00FF00, display.Pixel(15, 15));
            Assert.Equal(0x0000FF, display.Pixel(30, 30));
            Assert.Equal(new[] { "100 200 FFFFFF hello", "100 210 FF0000 world" }, display.Texts());
            // An empty frame leaves nothing of the previous frame's overlay.
            display.Frame();
            Assert.Equal(0, display.Pixel(15, 15));
        }

        [Theory]
        [InlineData(75, 50, 50)]
        [InlineData(100, 0, 100)]
        public void DebugBar_ShowsTheShareOfTheRange(double value, double min, double percent)
        {
            using Display display = new Display();
            double shown = 0;

            // DebugBar returns (value - min) / (100 - min) * 100, so 75 between 50 and 100 gives
            // 50, and 100 between 0 and 100 gives 100. The same numbers end its text line.
            display.Frame(vx => shown = vx.DebugBar(0, 0, value, 100, min, "load", 0));

            Assert.Equal(percent, shown);
            Assert.Contains(display.Texts(), t => t.StartsWith("0 215 ") && t.EndsWith($" {value} {percent} %"));
        }

        [Fact]
        public void Reports_ListFlagsByBitAndTheDeviceState()
        {
            using Display display = new Display();

            display.Frame(vx => { vx.ReportFlags(500, 400); vx.ReportVxlState(0, 0); });

            string[] texts = display.Texts();
            // ReportFlags lists each flag with its bit number and whether it is set.
            // ReportVxlState writes one summary line at the given position.
            Assert.Contains(texts, t => t.Contains("BitNo : 4 | LW_FLAG_VX_SDK_ESCQUIT") && t.EndsWith("= True"));
            Assert.Contains(texts, t => t.Contains("BitNo : 1 | VXU_FLAG_dontfreeonexit") && t.EndsWith("= False"));
            Assert.Contains("0 0 FFFFFF VxlState: size 160x160x256 rpm 900/1200 gamma 2.2 dither 0/0", texts);
            Assert.Equal(0x00FF80, display.Pixel(855, 508)); // the panel spans 360x110 from 500,400
        }
    }
}
