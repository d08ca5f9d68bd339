/*
 * Runs as top-level statements that put the runtime's files in a scratch folder, then call one
 * RuntimeVXL instance in the order the opening comment lists, printing each result. Later reads
 * depend on earlier writes: a frame's input is written before that frame starts, and the settings
 * are printed only after every setter has run.
 */
using Sollarex;

// Drives the display through Sollarex.RuntimeVXL: a folder with LedHost.dll, LedWin.dll and a LedHost.ini, then
// Load, Initialise, three frames of drawing and input, settings, flags, ExportPLY, Shutdown and Unload.
string folder = Path.Combine(AppContext.BaseDirectory, "run");
Directory.CreateDirectory(folder);
// Overwriting (the true argument) lets the program run again over a folder left by an earlier run.
foreach (string dll in new[] { "LedHost.dll", "LedWin.dll" })
    File.Copy(Path.Combine(AppContext.BaseDirectory, dll), Path.Combine(folder, dll), true);
File.WriteAllText(Path.Combine(folder, "LedHost.ini"), "[LedHost]\nrpm=900;\n");
// From here on every relative name, such as tile.ppm, LedInput.txt and frame.ply, is read and
// written inside the run folder.
Directory.SetCurrentDirectory(folder);
// a 2x2 picture for LoadImg2Tile and the sprite
File.WriteAllBytes("tile.ppm", [.. "P6\n2 2\n255\n"u8.ToArray(), 255, 0, 0, 0, 255, 0, 0, 0, 255, 255, 255, 255]);

RuntimeVXL vx = new RuntimeVXL();
Console.WriteLine($"Load: {vx.Load()}");
vx.Initialise();
Console.WriteLine($"Initialise: initialised={vx.isInitialised()} DLL version={vx.GetDLLVersion()} SDK: {vx.GetSDKVersion()}");
Console.WriteLine($"LED size: {string.Join("x", vx.GetLEDSizeDimensions())} aspect: {string.Join(",", vx.GetAspectRatio())}");

// There is one entry per frame, each written to LedInput.txt just before that frame's FrameStart.
// Key 30 (0x1E, the code GetKey is asked about) is in the second and third entries, so the printed
// held and down values can be compared across those two frames.
string[] input =
{
    "mouse 100 50\n",
    "key 30\nmouse 112 47 1 1\njoy 0 1 255 0 32767 -16000 0 0\nnav 0 5 -2 1 0 0 0.5 1\n",
    "key 30\nmouse 112 47\n",
};
for (int frame = 0; frame < input.Length; frame++)
{
    File.WriteAllText("LedInput.txt", input[frame]);
    int started = vx.FrameStart();
    point3d a = new point3d(-40, 0, 0), b = new point3d(40, 0, 0), c = new point3d(0, 0, 30);
    vx.DrawVoxel(ref c, 0xFFFFFF);
    point3d[] row = { new point3d(-10, 20, 0), new point3d(0, 20, 0), new point3d(10, 20, 0) };
    int[] colours = { 0xFF0000, 0x00FF00, 0x0000FF };
    vx.DrawVoxelBatch(ref row, row.Length, 0xFFFF00);
    // The same three points are drawn twice, first in one colour and then with one colour each
    // from colours; both counts come from row.Length.
    vx.DrawVoxels(ref row, row.Length, ref colours);
    vx.DrawLine(ref a, ref b, 0x00FFFF);
    vx.DrawSphere(ref c, 6, 0, 0xFF00FF);
    vx.DrawSphereBulk(new[] { new poltex { x = -30, y = -30, col = 0xFF8000 }, new poltex { x = 30, y = -30, col = 0x0080FF } }, 3);
    vx.DrawPolygon(new[] { new pol_t { x = -20, y = -20 }, new pol_t { x = 20, y = -20 }, new pol_t { x = 0, y = 20, z = 20 } }, 3, 0x80FF80);
    // This empty tiletype is passed where DrawQuad and DrawPText take a tile.
    tiletype none = new tiletype();
    point3d quadPos = new point3d(0, 0, -20);
    int quad = vx.DrawQuad(ref none, ref quadPos, 10, 5, 45, 0, 0, 0xFFFFFF, 1, 1);
    vx.DrawUntexturedMesh(new[] { new poltex { x = 50, col = 0xFF0000 }, new poltex { x = 55, col = 0xFF0000 }, new poltex { x = 60, col = 0 } }, 3, null, 0, -1, 0);
    int sprite = vx.DrawSprite("tile.ppm", ref c, ref a, ref b, ref c, 0xFFFFFF);
    vx.DrawPVox(70, 0, 16384, 1);
    vx.DrawPBox(20, -10, 0, 40, 10, 8192, 2);
    vx.DrawPText(ref none, 60, 40, 0, 8, 3, "HELLO");
    vx.ScreenDrawRectangleFill(10, 10, 60, 40, 0x404040);
    vx.ScreenDrawCircle(200, 100, 30, 0xFF0000);
    vx.ScreenDrawLine(0, 0, 300, 200, 0x00FF00);
    vx.LogToScreen(10, 300, $"frame {frame}");
    vx.DebugBar(900, 20, 75, 100, 50, "load", 0);
    vx.ReportKeyboard(10, 400);
    vx.ReportMouse(10, 410);
    vx.ReportNav(10, 420);
    vx.ReportVxlState(10, 430);
    vx.ReportFlags(500, 400);
    vx.FrameEnd();
    Console.WriteLine($"Frame {frame}: FrameStart={started} quad={quad} sprite={sprite} | key A held={vx.GetKey(0x1E)} down={vx.GetKeyDown(0x1E)}"
        + $" state={vx.GetKeyState(0x1E)} | mouse at {string.Join(",", vx.GetMouseScreenPos())} moved {string.Join(",", vx.GetMousePosition())}"
        + $" left down={vx.GetMouseButtonDown(0)} | joy button 0={vx.GetButton(0, 0)} axes {vx.GetAxis(0, 0)},{vx.GetAxis(1, 0)} trigger {vx.GetAxis(4, 0)}"
        + $" | nav {string.Join(",", vx.GetSpaceNavPosition())} rot {string.Join(",", vx.GetSpaceNavRotation())} button={vx.GetSpaceNavButton(0)}");
}
// Prints the third line (index 2) of the PLY file just written; ElementAt throws if the file has
// fewer lines.
Console.WriteLine($"ExportPLY(frame.ply) = {vx.ExportPLY("frame.ply")}: {File.ReadLines("frame.ply").ElementAt(2)}");

vx.SetRPMValue(600);
vx.SetDisplay3D();
vx.SetGamma(1.8f);
vx.SetDensity(3);
vx.SetDitherMode(1);
vx.SetTextureFilterMode(1);
vx.SetAspectRatio(2, 2, 1);
vx.SetCentralRotationOffset(90);
vx.SetEmulatorHorizontalAngle(0.3f);
vx.SetEmuWindowPos(40, 30);
vx.SetEmuWindowRes(800, 600);
// Every value is read back only after all the setters above have run, so each one shown is what
// the last set left. The device rpm from GetVxlState is printed beside GetRPMValue for comparison.
Console.WriteLine($"Settings: rpm {vx.GetRPMValue()}/{vx.GetRPMMaxValue()} (device {vx.GetVxlState().rpm}) gamma {vx.GetGamma()} density {vx.GetDensity()}"
    + $" dither {vx.GetDitherMode()} filter {vx.GetTextureFilterMode()} aspect {string.Join(",", vx.GetAspectRatio())} rotation {vx.GetCentralRotationOffset()}"
    + $" emulator {vx.GetEmulatorHorizontalAngle()}/{vx.GetEmulatorVerticalAngle()}/{vx.GetEmulatorDistance()} window {string.Join(",", vx.GetEmuWindowInfo())}");
vx.SetDisplay2D(1);
Console.WriteLine($"SetDisplay2D: device rpm {vx.GetVxlState().rpm}");

vx.SetFlag((int)LW_FLAGS.LW_FLAG_DEBUG, 1);
Console.WriteLine($"LedWin flags {vx.GetFlags()} debug set={vx.IsFlagSet((int)LW_FLAGS.LW_FLAG_DEBUG)}; bridge flags {vx.GetVXUBridgeFlags()}");
tiletype tile = new tiletype();
point3d p = new point3d(1, 2, 3);
// Interpolation holes are evaluated left to right, so {p} shows the point after
// Transform3DCoordinates got it by ref. TransformGet3DAxis then receives that same point.
Console.WriteLine($"LoadImg2Tile = {vx.LoadImg2Tile("tile.ppm", ref tile)} ({tile.width}x{tile.height}); Transform3DCoordinates = {vx.Transform3DCoordinates(0, 0, ref p)} {p};"
    + $" TransformGet3DAxis(z) = {vx.TransformGet3DAxis(2, 0, ref p)}; features {vx.GetFeatures().Count}; DLL {vx.GetDLLVersion()}; SDK {vx.GetSDKVersion()}");

vx.Shutdown();
vx.Unload();
Console.WriteLine($"Shutdown, Unload: loaded={vx.isLoaded()} initialised={vx.isInitialised()}");
Console.WriteLine($"Written in {folder}: LedWin.ppm (last page), LedWin.txt (its texts), frame.ply, VXU_CS_BRIDGE.log");
