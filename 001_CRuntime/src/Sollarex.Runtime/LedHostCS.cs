/*
 * Wraps a DLL's vxl_* exports as typed delegates and forwards calls to them. Mappings pairs each
 * export name with a private delegate type and a setter for its field. LoadLedHostCS hands these
 * and delegateStatus to SollarexLibrary.Load and keeps the returned handle, and each public
 * wrapper passes its arguments straight to one delegate. The delegate fields are assigned nowhere
 * but in those setters, so a wrapper called before loading, or for an export whose setter never
 * ran, invokes null and throws NullReferenceException. Most wrappers take the caller's vxl_state_t
 * by ref, so that state lives with the caller, not here.
 */
using System;
using System.Collections.Generic;

namespace Sollarex
{
    // LedHost.dll (the display device): each vxl_* export mapped to a delegate through SollarexFunctionMapping
    public class LedHostCS : IDisposable
    {
        /// <summary>
        /// Each delegate type spells out one export's parameter list. ref vxl_state_t, ref tiletype
        /// and ref point3d pass the caller's variables, so writes the export makes show up in them.
        /// </summary>
        private delegate int VsIntFn(ref vxl_state_t vs);
        private delegate void VsFn(ref vxl_state_t vs);
        private delegate void VoidFn();
        private delegate int IntFn();
        private delegate void PVoxFn(ref vxl_state_t vs, int depth, int height, int angle, int col);
        private delegate void PBoxFn(ref vxl_state_t vs, int d0, int h0, int a0, int d1, int h1, int a1, int col);
        private delegate void PTxtFn(ref vxl_state_t vs, ref tiletype font, int depth, int height, int angle, int size, int col, string msg);
        private delegate void LineFn(ref vxl_state_t vs, float x0, float y0, float z0, float x1, float y1, float z1, int col);
        private delegate void PolFn(ref vxl_state_t vs, ref tiletype texture, poltex[] pts, int count, int col);
        private delegate void SphFn(ref vxl_state_t vs, float x, float y, float z, float radius, int issol, int col);
        private delegate void VoxFn(ref vxl_state_t vs, float x, float y, float z, int col);
        /// <summary>
        /// Unlike PolFn, which takes a poltex[], this shape takes single ref float and ref int
        /// variables beside a count and a type, not arrays.
        /// </summary>
        private delegate void VoxBatchFn(ref vxl_state_t vs, ref float x, ref float y, ref float z, ref int col, int count, int type);
        private delegate int SprFn(ref vxl_state_t vs, string file, ref point3d pos, ref point3d rVec, ref point3d dVec, ref point3d fVec, int col, float forcescale);
        private delegate void Rend2DFn(ref vxl_state_t vs, ref tiletype dd, float hang, float vang, float dist);
        private delegate int NavReadFn(int id, ref vxl_nav_t nav);
        private delegate int SavePlyFn(ref vxl_state_t vs, string file);
        private delegate void SetRpmFn(ref vxl_state_t vs, int rpm);

        private VsIntFn vxl_init;
        private VoidFn vxl_uninit;
        private IntFn vxl_getver;
        private VsFn vxl_frame_start, vxl_frame_end;
        private PVoxFn vxl_drawpvox;
        private PBoxFn vxl_drawpbox;
        private PTxtFn vxl_drawptxt;
        private LineFn vxl_drawlin;
        private PolFn vxl_drawpol;
        private SphFn vxl_drawsph;
        private VoxFn vxl_drawvox;
        private VoxBatchFn vxl_drawvox_batch;
        private SprFn vxl_drawspr;
        private Rend2DFn vxl_rend2d;
        private NavReadFn vxl_navread;
        private SavePlyFn vxl_saveply;
        private SetRpmFn vxl_setrpm;

        /// <summary>
        /// Holds IntPtr.Zero until LoadLedHostCS stores Load's result; UnLoadLedHostCS tests it
        /// against Zero to decide whether there is anything to release.
        /// </summary>
        private IntPtr ledHostHandle = IntPtr.Zero;
        /// <summary>
        /// Created once and readonly, so Load is always handed, and GetDelegateStatus always
        /// returns, this same instance.
        /// </summary>
        private readonly Dictionary<string, bool> delegateStatus = new Dictionary<string, bool>();

        /// <summary>
        /// Builds a new array on each call. Each entry names an export, gives its delegate type and
        /// stores the delegate into the matching field. Adding an export therefore takes a delegate
        /// type, a field, an entry and a wrapper that all agree with each other.
        /// </summary>
        private SollarexFunctionMapping[] Mappings() => new[]
        {
            new SollarexFunctionMapping("vxl_init", typeof(VsIntFn), d => vxl_init = (VsIntFn)d),
            new SollarexFunctionMapping("vxl_uninit", typeof(VoidFn), d => vxl_uninit = (VoidFn)d),
            new SollarexFunctionMapping("vxl_getver", typeof(IntFn), d => vxl_getver = (IntFn)d),
            new SollarexFunctionMapping("vxl_frame_start", typeof(VsFn), d => vxl_frame_start = (VsFn)d),
            new SollarexFunctionMapping("vxl_frame_end", typeof(VsFn), d => vxl_frame_end = (VsFn)d),
            new SollarexFunctionMapping("vxl_drawpvox", typeof(PVoxFn), d => vxl_drawpvox = (PVoxFn)d),
            new SollarexFunctionMapping("vxl_drawpbox", typeof(PBoxFn), d => vxl_drawpbox = (PBoxFn)d),
            new SollarexFunctionMapping("vxl_drawptxt", typeof(PTxtFn), d => vxl_drawptxt = (PTxtFn)d),
            new SollarexFunctionMapping("vxl_drawlin", typeof(LineFn), d => vxl_drawlin = (LineFn)d),
            new SollarexFunctionMapping("vxl_drawpol", typeof(PolFn), d => vxl_drawpol = (PolFn)d),
            new SollarexFunctionMapping("vxl_drawsph", typeof(SphFn), d => vxl_drawsph = (SphFn)d),
            new SollarexFunctionMapping("vxl_drawvox", typeof(VoxFn), d => vxl_drawvox = (VoxFn)d),
            new SollarexFunctionMapping("vxl_drawvox_batch", typeof(VoxBatchFn), d => vxl_drawvox_batch = (VoxBatchFn)d),
            new SollarexFunctionMapping("vxl_drawspr", typeof(SprFn), d => vxl_drawspr = (SprFn)d),
            new SollarexFunctionMapping("vxl_rend2d", typeof(Rend2DFn), d => vxl_rend2d = (Rend2DFn)d),
            new SollarexFunctionMapping("vxl_navread", typeof(NavReadFn), d => vxl_navread = (NavReadFn)d),
            new SollarexFunctionMapping("vxl_saveply", typeof(SavePlyFn), d => vxl_saveply = (SavePlyFn)d),
            new SollarexFunctionMapping("vxl_setrpm", typeof(SetRpmFn), d => vxl_setrpm = (SetRpmFn)d),
        };

        // Loads LedHost.dll and maps its exports; throws if the DLL can't be loaded
        public IntPtr LoadLedHostCS(string dllPath)
        {
            // The same value is stored and returned, so GetLedHostCSHandle later gives back what
            // this call returned.
            ledHostHandle = SollarexLibrary.Load(dllPath, Mappings(), delegateStatus);
            return ledHostHandle;
        }

        // vxl_init(): the device fills vs (its size, rpm, gamma...); true when it is ready
        public bool InitaliseLedHostCS(ref vxl_state_t vs) => vxl_init(ref vs) != 0;

        /// <summary>
        /// Returns at once when no handle is held. Otherwise it calls vxl_uninit while the library
        /// is still loaded, then frees it and stores whatever Free returns as the new handle. vs is
        /// not read.
        /// </summary>
        public void UnLoadLedHostCS(ref vxl_state_t vs)
        {
            if (ledHostHandle == IntPtr.Zero)
                return;
            vxl_uninit();
            ledHostHandle = SollarexLibrary.Free(ledHostHandle);
        }

        /// <summary>
        /// Frees the handle without calling vxl_uninit and without the Zero test that
        /// UnLoadLedHostCS makes.
        /// </summary>
        public void Dispose()
        {
            ledHostHandle = SollarexLibrary.Free(ledHostHandle);
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so later changes to it are visible to whoever
        /// holds it.
        /// </summary>
        public Dictionary<string, bool> GetDelegateStatus() => delegateStatus;
        public IntPtr GetLedHostCSHandle() => ledHostHandle;

        /// <summary>
        /// One-line forwards with no state checks; results pass back unchanged, so vxl_getver's
        /// int, for example, comes back as is.
        /// </summary>
        public int GetVer() => vxl_getver();
        /// <summary>
        /// Uninit calls vxl_uninit but neither frees the library nor touches ledHostHandle, unlike
        /// UnLoadLedHostCS.
        /// </summary>
        public void Uninit() => vxl_uninit();
        public void FrameStart(ref vxl_state_t vs) => vxl_frame_start(ref vs);
        public void FrameEnd(ref vxl_state_t vs) => vxl_frame_end(ref vs);
        public void DrawPVox(ref vxl_state_t vs, int depth, int height, int angle, int col) => vxl_drawpvox(ref vs, depth, height, angle, col);
        public void DrawPBox(ref vxl_state_t vs, int d0, int h0, int a0, int d1, int h1, int a1, int col) => vxl_drawpbox(ref vs, d0, h0, a0, d1, h1, a1, col);
        public void DrawPTxt(ref vxl_state_t vs, ref tiletype font, int depth, int height, int angle, int size, int col, string msg) => vxl_drawptxt(ref vs, ref font, depth, height, angle, size, col, msg);
        public void DrawLine(ref vxl_state_t vs, float x0, float y0, float z0, float x1, float y1, float z1, int col) => vxl_drawlin(ref vs, x0, y0, z0, x1, y1, z1, col);
        public void DrawPolygon(ref vxl_state_t vs, ref tiletype texture, poltex[] pts, int count, int col) => vxl_drawpol(ref vs, ref texture, pts, count, col);
        public void DrawSphere(ref vxl_state_t vs, float x, float y, float z, float radius, int issol, int col) => vxl_drawsph(ref vs, x, y, z, radius, issol, col);
        public void DrawVox(ref vxl_state_t vs, float x, float y, float z, int col) => vxl_drawvox(ref vs, x, y, z, col);
        public void DrawVox_Batch(ref vxl_state_t vs, ref float x, ref float y, ref float z, ref int col, int count, int type) => vxl_drawvox_batch(ref vs, ref x, ref y, ref z, ref col, count, type);
        public int DrawSprite(ref vxl_state_t vs, string file, ref point3d pos, ref point3d rVec, ref point3d dVec, ref point3d fVec, int col, float forcescale) => vxl_drawspr(ref vs, file, ref pos, ref rVec, ref dVec, ref fVec, col, forcescale);
        public void Rend2D(ref vxl_state_t vs, ref tiletype dd, float hang, float vang, float dist) => vxl_rend2d(ref vs, ref dd, hang, vang, dist);
        /// <summary>
        /// NavRead joins GetVer and Uninit as the only wrappers that take no vxl_state_t. It passes
        /// id and a ref vxl_nav_t and returns the export's int.
        /// </summary>
        public int NavRead(int id, ref vxl_nav_t nav) => vxl_navread(id, ref nav);
        public int SavePly(ref vxl_state_t vs, string file) => vxl_saveply(ref vs, file);
        public void SetRPM(ref vxl_state_t vs, int rpm) => vxl_setrpm(ref vs, rpm);
    }
}
