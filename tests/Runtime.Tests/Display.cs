using System.Text;
using Sollarex;
using Xunit;

// Each test runs RuntimeVXL in a folder of its own (the current folder, which Load searches): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Runtime.Tests
{
    // A temp folder with the stand-in LedHost.dll, LedWin.dll and a LedHost.ini, as the current folder
    public sealed class Display : IDisposable
    {
        public readonly RuntimeVXL Vx = new RuntimeVXL();
        public readonly string Folder = Directory.CreateTempSubdirectory("runtime-tests-").FullName;

        /// <summary>
        /// leaveOut skips one of the three files; start false leaves the runtime unloaded.
        /// </summary>
        public Display(bool start = true, string leaveOut = null)
        {
            foreach (string file in new[] { "LedHost.dll", "LedWin.dll", "LedHost.ini" })
            {
                if (file == leaveOut)
                    continue;
                if (file.EndsWith(".ini"))
                    File.WriteAllText(Path.Combine(Folder, file), "[LedHost]\n");
                else
                    File.Copy(Path.Combine(AppContext.BaseDirectory, file), Path.Combine(Folder, file));
            }
            // The current folder is set before Load, since Load searches it.
            Directory.SetCurrentDirectory(Folder);
            Environment.SetEnvironmentVariable("SOLLAREX_REGISTRY", Path.Combine(Folder, "registry.json")); // the registry stand-in, where Load looks last
            if (start)
            {
                // Load returns a message; it must end with the success text.
                Assert.EndsWith("loadded successfully", Vx.Load());
                Vx.Initialise();
            }
        }

        public void Input(string lines) => File.WriteAllText("LedInput.txt", lines);

        public int Frame(Action<RuntimeVXL> draw = null)
        {
            int started = Vx.FrameStart();
            draw?.Invoke(Vx);
            Vx.FrameEnd();
            return started;
        }

        // the voxels of the last frame, as ExportPLY writes them: "x y z r g b"
        public string[] Voxels()
        {
            Assert.Equal(0, Vx.ExportPLY("frame.ply"));
            string[] lines = File.ReadAllLines("frame.ply");
            // Lines after end_header are voxels. Without that line IndexOf gives -1, so everything
            // counts.
            int header = Array.IndexOf(lines, "end_header") + 1;
            // The third header line must state the body's line count.
            Assert.Equal($"element vertex {lines.Length - header}", lines[2]);
            return lines[header..];
        }

        // the texts drawn on the last page: "x y RRGGBB text"
        public string[] Texts() => File.ReadAllLines("LedWin.txt");

        // a pixel of the last page (LedWin.ppm) as 0xRRGGBB
        public int Pixel(int x, int y)
        {
            byte[] ppm = File.ReadAllBytes("LedWin.ppm");
            // A P6 header is "P6", "W H" and the maximum, each ended by '\n' (the +3), and it must
            // fit in the 20 bytes read. Example: "P6", "4 2", "255" take 11 bytes, so pixel (1,1)
            // starts at 11 + (1*4 + 1)*3 = 26.
            string[] header = Encoding.ASCII.GetString(ppm, 0, 20).Split('\n');
            int width = int.Parse(header[1].Split(' ')[0]);
            int at = header[0].Length + header[1].Length + header[2].Length + 3 + (y * width + x) * 3;
            return ppm[at] << 16 | ppm[at + 1] << 8 | ppm[at + 2];
        }

        public void Dispose()
        {
            Vx.Unload();
            // The current folder moves off Folder before the delete, since Windows will not delete
            // a folder in use as the current directory.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Directory.Delete(Folder, true);
        }
    }
}
