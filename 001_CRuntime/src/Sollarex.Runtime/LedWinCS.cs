/*
 * Binds a DLL's lw_* exports to typed delegates and exposes one forwarding method per export. The
 * constructor hands Mappings and delegateStatus to SollarexLibrary.Load, whose return becomes
 * ledWinHandle, and each mapping's setter fills one private delegate field. A field the setters
 * never reach stays null, so its wrapper throws NullReferenceException when called. Most wrappers
 * forward arguments and results unchanged. The exceptions cast enum arguments (VX_NAV_AXIS_CODES,
 * VX_NAV_BUTTON_CODES, LW_REPORTS) to int, build a vxl_mou_t and pass it by ref, or write the
 * export's four out values into public fields.
 */
using System;
using System.Collections.Generic;
using VX_SDK;

namespace Sollarex
{
    // LedWin.dll (the display's window, emulator view, 2D overlay and input): each lw_* export mapped to a delegate
    public class LedWinCS : IDisposable
    {
        /// <summary>
        /// Delegate types are named by shape, return type first and then parameters, so many
        /// exports share one type. For example, lw_getmoudeltax and lw_getversion both use IntFn,
        /// and lw_drawline and lw_drawrectfill both use VInt5Fn. The compiler can't check an entry
        /// against the export's real signature, so a new export must be given the delegate whose
        /// shape matches it.
        /// </summary>
        private delegate void VoidFn();
        private delegate int IntFn();
        private delegate float FloatFn();
        private delegate double DoubleFn();
        private delegate bool BoolFn();
        private delegate void VIntFn(int a);
        private delegate void VFloatFn(float a);
        private delegate void VStrFn(string a);
        private delegate void VBoolFn(bool a);
        private delegate void VInt2Fn(int a, int b);
        private delegate void VInt3Fn(int a, int b, int c);
        private delegate void VInt4Fn(int a, int b, int c, int d);
        private delegate void VInt5Fn(int a, int b, int c, int d, int e);
        /// <summary>
        /// BoolIntFn is used only by lw_isflagset, the one int-taking export whose result is
        /// declared bool; the key and mouse-button queries use IntIntFn and return int.
        /// </summary>
        private delegate bool BoolIntFn(int a);
        private delegate int IntIntFn(int a);
        private delegate int IntFloatFn(float a);
        private delegate float FloatIntFn(int a);
        private delegate int IntInt2Fn(int a, int b);
        private delegate float FloatInt2Fn(int a, int b);
        private delegate int IntIntFloatFn(int a, float b);
        private delegate int IntIntFloat2Fn(int a, float b, float c);
        /// <summary>
        /// TileFn, DrawTileFn and LoadTileFn take tiletype by ref, so the export works on the
        /// caller's tile variable itself, such as tt when reached through GetTT.
        /// </summary>
        private delegate int TileFn(ref tiletype tile);
        private delegate void DrawTileFn(ref tiletype tile, int x, int y);
        private delegate void DrawTxtFn(int x, int y, int fg, int bg, string text);
        private delegate int LoadTileFn(string file, ref tiletype tile);
        /// <summary>
        /// Four out parameters, so UpdateWindowSizeInfo can hand the public window fields
        /// themselves to the export in one call.
        /// </summary>
        private delegate void WindowInfoFn(out int posX, out int posY, out int resX, out int resY);
        private delegate void MouFn(ref vxl_mou_t mou);
        /// <summary>
        /// NavFn pairs an index with a ref vxl_nav_t; ReplaceNavInputStruct is its only user.
        /// </summary>
        private delegate void NavFn(int index, ref vxl_nav_t nav);
        /// <summary>
        /// ReportFn is the only delegate here that takes a vxl_state_t, so Report is the one
        /// wrapper that needs that state from the caller.
        /// </summary>
        private delegate void ReportFn(int type, int x, int y, ref vxl_state_t vs);
        /// <summary>
        /// TransformFn, AxisFn and RotateFn take point3d by ref, so results the export writes reach
        /// the caller's vectors.
        /// </summary>
        private delegate bool TransformFn(int from, int to, ref point3d point);
        private delegate float AxisFn(int worldDirection, int coordinateSystem, ref point3d point);
        private delegate void RotateFn(float angle, ref point3d rVec, ref point3d dVec, bool flag);

        /// <summary>
        /// Each field stays null until its setter in Mappings runs. A comma list only shares a
        /// delegate type; each name in it is a separate export.
        /// </summary>
        private VoidFn lw_initwindow, lw_testhandle, lw_uninitwindow, lw_quitloop, lw_stopdirectdraw, lw_nextpage;
        private IntFn lw_breath, lw_getversion, lw_getbuildversion, lw_iswindowfocused, lw_getflags, lw_getmoudeltax, lw_getmoudeltay, lw_getmoudeltaz,
            lw_getmouposx, lw_getmouposy, lw_getmoulocation, lw_getnavcoordinatesystem, lw_getjoyapitype;
        private FloatFn lw_getemuhang, lw_getemuvang, lw_getemudist, lw_getnavdeadzone, lw_getjoydeadzone;
        private DoubleFn lw_gettime, lw_getdeltatime;
        private BoolFn lw_ismourawinputmode;
        private VIntFn lw_setxres, lw_setyres, lw_setvxlversion, lw_setflags, lw_setnavcount, lw_sendmouseinputtonav, lw_setnavcoordinatesystem;
        private VFloatFn lw_setemuhang, lw_setemuvang, lw_setemudist, lw_setnavdeadzone;
        private VStrFn lw_setprogname;
        private VBoolFn lw_setmourawinputmode;
        private VInt2Fn lw_movewindow, lw_setwindowres, lw_setflag;
        private VInt3Fn lw_drawpixel, lw_setjoyaxisinversion;
        private VInt4Fn lw_drawhline, lw_drawcircle, lw_drawcirclefill;
        private VInt5Fn lw_drawline, lw_drawrectfill;
        private BoolIntFn lw_isflagset;
        private IntIntFn lw_getkeystatus, lw_getkeyondown, lw_getkeyonup, lw_getkeystate, lw_getmoubuttonisdown, lw_getmoubuttonondown, lw_getmoubuttononup, lw_setjoyapitype;
        private IntFloatFn lw_setjoydeadzone;
        private FloatIntFn lw_getnavorientation, lw_getjoyorientation;
        private IntInt2Fn lw_getnavbuttonisdown, lw_getnavbuttonondown, lw_getnavbuttononup, lw_getjoybuttonondown, lw_getjoybuttonisdown, lw_getjoybuttononup, lw_getjoyaxisinversion;
        private FloatInt2Fn lw_getnavaxisvalue, lw_getjoytriggervalue, lw_getjoyaxisvalue;
        private IntIntFloatFn lw_setnavorientation, lw_setjoyorientation;
        private IntIntFloat2Fn lw_setjoyvibration;
        private TileFn lw_startdirectdraw;
        private DrawTileFn lw_drawtile;
        private DrawTxtFn lw_drawtxt;
        private LoadTileFn lw_extklibkpzload;
        private WindowInfoFn lw_getwindowinfo;
        private MouFn lw_getmoustruct;
        private NavFn lw_replacenavinputstruct;
        private ReportFn lw_report;
        private TransformFn lw_vxlmath_transformcoordinates;
        private AxisFn lw_vxlmath_transformgetaxis;
        private RotateFn lw_vxlmath_rotatevectors;

        /// <summary>
        /// IntPtr.Zero only until the constructor stores what SollarexLibrary.Load returns.
        /// </summary>
        private IntPtr ledWinHandle = IntPtr.Zero;
        /// <summary>
        /// Readonly and created with the object, so Load receives, and GetDelegateStatus returns,
        /// this same instance.
        /// </summary>
        private readonly Dictionary<string, bool> delegateStatus = new Dictionary<string, bool>();
        private tiletype tt = new tiletype(); //LedWin's 2D (direct draw) buffer

        /// <summary>
        /// Nothing in this class but UpdateWindowSizeInfo writes these. They read 0 until it first
        /// runs, then hold what the export last wrote until the next call.
        /// </summary>
        public int currentWindowPosX, currentWindowPosY, currentWindowResX, currentWindowResY;

        // Loads LedWin.dll and maps its exports; throws if the DLL can't be loaded
        public LedWinCS(string dllPath)
        {
            // Mappings() is evaluated first and its lambdas capture this instance, so every
            // delegate Load hands a setter lands in this object's fields.
            ledWinHandle = SollarexLibrary.Load(dllPath, Mappings(), delegateStatus);
        }

        /// <summary>
        /// Builds a new array on each call. Each entry names an export, gives the delegate type for
        /// it and stores the delegate into the field of the same name. Adding an export therefore
        /// takes a field, an entry and a wrapper that use the right shared delegate type.
        /// </summary>
        private SollarexFunctionMapping[] Mappings() => new[]
        {
            new SollarexFunctionMapping("lw_initwindow", typeof(VoidFn), d => lw_initwindow = (VoidFn)d),
            new SollarexFunctionMapping("lw_testhandle", typeof(VoidFn), d => lw_testhandle = (VoidFn)d),
            new SollarexFunctionMapping("lw_uninitwindow", typeof(VoidFn), d => lw_uninitwindow = (VoidFn)d),
            new SollarexFunctionMapping("lw_quitloop", typeof(VoidFn), d => lw_quitloop = (VoidFn)d),
            new SollarexFunctionMapping("lw_stopdirectdraw", typeof(VoidFn), d => lw_stopdirectdraw = (VoidFn)d),
            new SollarexFunctionMapping("lw_nextpage", typeof(VoidFn), d => lw_nextpage = (VoidFn)d),
            new SollarexFunctionMapping("lw_breath", typeof(IntFn), d => lw_breath = (IntFn)d),
            new SollarexFunctionMapping("lw_getversion", typeof(IntFn), d => lw_getversion = (IntFn)d),
            new SollarexFunctionMapping("lw_getbuildversion", typeof(IntFn), d => lw_getbuildversion = (IntFn)d),
            new SollarexFunctionMapping("lw_iswindowfocused", typeof(IntFn), d => lw_iswindowfocused = (IntFn)d),
            new SollarexFunctionMapping("lw_getflags", typeof(IntFn), d => lw_getflags = (IntFn)d),
            new SollarexFunctionMapping("lw_getmoudeltax", typeof(IntFn), d => lw_getmoudeltax = (IntFn)d),
            new SollarexFunctionMapping("lw_getmoudeltay", typeof(IntFn), d => lw_getmoudeltay = (IntFn)d),
            new SollarexFunctionMapping("lw_getmoudeltaz", typeof(IntFn), d => lw_getmoudeltaz = (IntFn)d),
            new SollarexFunctionMapping("lw_getmouposx", typeof(IntFn), d => lw_getmouposx = (IntFn)d),
            new SollarexFunctionMapping("lw_getmouposy", typeof(IntFn), d => lw_getmouposy = (IntFn)d),
            new SollarexFunctionMapping("lw_getmoulocation", typeof(IntFn), d => lw_getmoulocation = (IntFn)d),
            new SollarexFunctionMapping("lw_getnavcoordinatesystem", typeof(IntFn), d => lw_getnavcoordinatesystem = (IntFn)d),
            new SollarexFunctionMapping("lw_getjoyapitype", typeof(IntFn), d => lw_getjoyapitype = (IntFn)d),
            new SollarexFunctionMapping("lw_getemuhang", typeof(FloatFn), d => lw_getemuhang = (FloatFn)d),
            new SollarexFunctionMapping("lw_getemuvang", typeof(FloatFn), d => lw_getemuvang = (FloatFn)d),
            new SollarexFunctionMapping("lw_getemudist", typeof(FloatFn), d => lw_getemudist = (FloatFn)d),
            new SollarexFunctionMapping("lw_getnavdeadzone", typeof(FloatFn), d => lw_getnavdeadzone = (FloatFn)d),
            new SollarexFunctionMapping("lw_getjoydeadzone", typeof(FloatFn), d => lw_getjoydeadzone = (FloatFn)d),
            new SollarexFunctionMapping("lw_gettime", typeof(DoubleFn), d => lw_gettime = (DoubleFn)d),
            new SollarexFunctionMapping("lw_getdeltatime", typeof(DoubleFn), d => lw_getdeltatime = (DoubleFn)d),
            new SollarexFunctionMapping("lw_ismourawinputmode", typeof(BoolFn), d => lw_ismourawinputmode = (BoolFn)d),
            new SollarexFunctionMapping("lw_setxres", typeof(VIntFn), d => lw_setxres = (VIntFn)d),
            new SollarexFunctionMapping("lw_setyres", typeof(VIntFn), d => lw_setyres = (VIntFn)d),
            new SollarexFunctionMapping("lw_setvxlversion", typeof(VIntFn), d => lw_setvxlversion = (VIntFn)d),
            new SollarexFunctionMapping("lw_setflags", typeof(VIntFn), d => lw_setflags = (VIntFn)d),
            new SollarexFunctionMapping("lw_setnavcount", typeof(VIntFn), d => lw_setnavcount = (VIntFn)d),
            new SollarexFunctionMapping("lw_sendmouseinputtonav", typeof(VIntFn), d => lw_sendmouseinputtonav = (VIntFn)d),
            new SollarexFunctionMapping("lw_setnavcoordinatesystem", typeof(VIntFn), d => lw_setnavcoordinatesystem = (VIntFn)d),
            new SollarexFunctionMapping("lw_setemuhang", typeof(VFloatFn), d => lw_setemuhang = (VFloatFn)d),
            new SollarexFunctionMapping("lw_setemuvang", typeof(VFloatFn), d => lw_setemuvang = (VFloatFn)d),
            new SollarexFunctionMapping("lw_setemudist", typeof(VFloatFn), d => lw_setemudist = (VFloatFn)d),
            new SollarexFunctionMapping("lw_setnavdeadzone", typeof(VFloatFn), d => lw_setnavdeadzone = (VFloatFn)d),
            new SollarexFunctionMapping("lw_setprogname", typeof(VStrFn), d => lw_setprogname = (VStrFn)d),
            new SollarexFunctionMapping("lw_setmourawinputmode", typeof(VBoolFn), d => lw_setmourawinputmode = (VBoolFn)d),
            new SollarexFunctionMapping("lw_movewindow", typeof(VInt2Fn), d => lw_movewindow = (VInt2Fn)d),
            new SollarexFunctionMapping("lw_setwindowres", typeof(VInt2Fn), d => lw_setwindowres = (VInt2Fn)d),
            new SollarexFunctionMapping("lw_setflag", typeof(VInt2Fn), d => lw_setflag = (VInt2Fn)d),
            new SollarexFunctionMapping("lw_drawpixel", typeof(VInt3Fn), d => lw_drawpixel = (VInt3Fn)d),
            new SollarexFunctionMapping("lw_setjoyaxisinversion", typeof(VInt3Fn), d => lw_setjoyaxisinversion = (VInt3Fn)d),
            new SollarexFunctionMapping("lw_drawhline", typeof(VInt4Fn), d => lw_drawhline = (VInt4Fn)d),
            new SollarexFunctionMapping("lw_drawcircle", typeof(VInt4Fn), d => lw_drawcircle = (VInt4Fn)d),
            new SollarexFunctionMapping("lw_drawcirclefill", typeof(VInt4Fn), d => lw_drawcirclefill = (VInt4Fn)d),
            new SollarexFunctionMapping("lw_drawline", typeof(VInt5Fn), d => lw_drawline = (VInt5Fn)d),
            new SollarexFunctionMapping("lw_drawrectfill", typeof(VInt5Fn), d => lw_drawrectfill = (VInt5Fn)d),
            new SollarexFunctionMapping("lw_isflagset", typeof(BoolIntFn), d => lw_isflagset = (BoolIntFn)d),
            new SollarexFunctionMapping("lw_getkeystatus", typeof(IntIntFn), d => lw_getkeystatus = (IntIntFn)d),
            new SollarexFunctionMapping("lw_getkeyondown", typeof(IntIntFn), d => lw_getkeyondown = (IntIntFn)d),
            new SollarexFunctionMapping("lw_getkeyonup", typeof(IntIntFn), d => lw_getkeyonup = (IntIntFn)d),
            new SollarexFunctionMapping("lw_getkeystate", typeof(IntIntFn), d => lw_getkeystate = (IntIntFn)d),
            new SollarexFunctionMapping("lw_getmoubuttonisdown", typeof(IntIntFn), d => lw_getmoubuttonisdown = (IntIntFn)d),
            new SollarexFunctionMapping("lw_getmoubuttonondown", typeof(IntIntFn), d => lw_getmoubuttonondown = (IntIntFn)d),
            new SollarexFunctionMapping("lw_getmoubuttononup", typeof(IntIntFn), d => lw_getmoubuttononup = (IntIntFn)d),
            new SollarexFunctionMapping("lw_setjoyapitype", typeof(IntIntFn), d => lw_setjoyapitype = (IntIntFn)d),
            new SollarexFunctionMapping("lw_setjoydeadzone", typeof(IntFloatFn), d => lw_setjoydeadzone = (IntFloatFn)d),
            new SollarexFunctionMapping("lw_getnavorientation", typeof(FloatIntFn), d => lw_getnavorientation = (FloatIntFn)d),
            new SollarexFunctionMapping("lw_getjoyorientation", typeof(FloatIntFn), d => lw_getjoyorientation = (FloatIntFn)d),
            new SollarexFunctionMapping("lw_getnavbuttonisdown", typeof(IntInt2Fn), d => lw_getnavbuttonisdown = (IntInt2Fn)d),
            new SollarexFunctionMapping("lw_getnavbuttonondown", typeof(IntInt2Fn), d => lw_getnavbuttonondown = (IntInt2Fn)d),
            new SollarexFunctionMapping("lw_getnavbuttononup", typeof(IntInt2Fn), d => lw_getnavbuttononup = (IntInt2Fn)d),
            new SollarexFunctionMapping("lw_getjoybuttonondown", typeof(IntInt2Fn), d => lw_getjoybuttonondown = (IntInt2Fn)d),
            new SollarexFunctionMapping("lw_getjoybuttonisdown", typeof(IntInt2Fn), d => lw_getjoybuttonisdown = (IntInt2Fn)d),
            new SollarexFunctionMapping("lw_getjoybuttononup", typeof(IntInt2Fn), d => lw_getjoybuttononup = (IntInt2Fn)d),
            new SollarexFunctionMapping("lw_getjoyaxisinversion", typeof(IntInt2Fn), d => lw_getjoyaxisinversion = (IntInt2Fn)d),
            new SollarexFunctionMapping("lw_getnavaxisvalue", typeof(FloatInt2Fn), d => lw_getnavaxisvalue = (FloatInt2Fn)d),
            new SollarexFunctionMapping("lw_getjoytriggervalue", typeof(FloatInt2Fn), d => lw_getjoytriggervalue = (FloatInt2Fn)d),
            new SollarexFunctionMapping("lw_getjoyaxisvalue", typeof(FloatInt2Fn), d => lw_getjoyaxisvalue = (FloatInt2Fn)d),
            new SollarexFunctionMapping("lw_setnavorientation", typeof(IntIntFloatFn), d => lw_setnavorientation = (IntIntFloatFn)d),
            new SollarexFunctionMapping("lw_setjoyorientation", typeof(IntIntFloatFn), d => lw_setjoyorientation = (IntIntFloatFn)d),
            new SollarexFunctionMapping("lw_setjoyvibration", typeof(IntIntFloat2Fn), d => lw_setjoyvibration = (IntIntFloat2Fn)d),
            new SollarexFunctionMapping("lw_startdirectdraw", typeof(TileFn), d => lw_startdirectdraw = (TileFn)d),
            new SollarexFunctionMapping("lw_drawtile", typeof(DrawTileFn), d => lw_drawtile = (DrawTileFn)d),
            new SollarexFunctionMapping("lw_drawtxt", typeof(DrawTxtFn), d => lw_drawtxt = (DrawTxtFn)d),
            new SollarexFunctionMapping("lw_extklibkpzload", typeof(LoadTileFn), d => lw_extklibkpzload = (LoadTileFn)d),
            new SollarexFunctionMapping("lw_getwindowinfo", typeof(WindowInfoFn), d => lw_getwindowinfo = (WindowInfoFn)d),
            new SollarexFunctionMapping("lw_getmoustruct", typeof(MouFn), d => lw_getmoustruct = (MouFn)d),
            new SollarexFunctionMapping("lw_replacenavinputstruct", typeof(NavFn), d => lw_replacenavinputstruct = (NavFn)d),
            new SollarexFunctionMapping("lw_report", typeof(ReportFn), d => lw_report = (ReportFn)d),
            new SollarexFunctionMapping("lw_vxlmath_transformcoordinates", typeof(TransformFn), d => lw_vxlmath_transformcoordinates = (TransformFn)d),
            new SollarexFunctionMapping("lw_vxlmath_transformgetaxis", typeof(AxisFn), d => lw_vxlmath_transformgetaxis = (AxisFn)d),
            new SollarexFunctionMapping("lw_vxlmath_rotatevectors", typeof(RotateFn), d => lw_vxlmath_rotatevectors = (RotateFn)d),
        };

        /// <summary>
        /// Frees the library and stores Free's return as the handle; it calls no lw_* export first,
        /// lw_uninitwindow included.
        /// </summary>
        public void Dispose()
        {
            ledWinHandle = SollarexLibrary.Free(ledWinHandle);
        }

        public IntPtr GetLedWinDLLHandle() => ledWinHandle;
        /// <summary>
        /// Returns the live dictionary rather than a copy.
        /// </summary>
        public Dictionary<string, bool> GetDelegateStatus() => delegateStatus;
        /// <summary>
        /// Returns a reference to the tt field, not a copy. A caller can pass ref GetTT() to
        /// StartDirectDraw, and whatever the export writes then goes into this instance's tile.
        /// </summary>
        public ref tiletype GetTT() => ref tt;

        // window / lifecycle
        public void SetXRes(int xRes) => lw_setxres(xRes);
        public void SetYRes(int yRes) => lw_setyres(yRes);
        public void SetProgName(string name) => lw_setprogname(name);
        public void InitWindow() => lw_initwindow();
        public void TestHandle() => lw_testhandle();
        public void SetVXLVersion(int version) => lw_setvxlversion(version);
        public void UninitWindow() => lw_uninitwindow();
        public void QuitLoop() => lw_quitloop();
        public int Breath() => lw_breath();
        public int GetVersion() => lw_getversion();
        public int GetBuildVersion() => lw_getbuildversion();
        /// <summary>
        /// Returns the export's int as is; this wrapper makes no bool out of it.
        /// </summary>
        public int IsWindowFocused() => lw_iswindowfocused();
        public void MoveWindow(int x, int y) => lw_movewindow(x, y);
        public void SetWindowRes(int xRes, int yRes) => lw_setwindowres(xRes, yRes);
        /// <summary>
        /// Each call overwrites all four public window fields at once through the out parameters.
        /// </summary>
        public void UpdateWindowSizeInfo() => lw_getwindowinfo(out currentWindowPosX, out currentWindowPosY, out currentWindowResX, out currentWindowResY);

        // 2D drawing
        public int StartDirectDraw(ref tiletype tile) => lw_startdirectdraw(ref tile);
        public void StopDirectDraw() => lw_stopdirectdraw();
        public void NextPage() => lw_nextpage();
        public void DrawPixel(int x, int y, int col) => lw_drawpixel(x, y, col);
        /// <summary>
        /// Argument order is x0, x1, y, col, which differs from DrawLine's x0, y0, x1, y1, col. All
        /// of them are ints, so a swapped call still compiles.
        /// </summary>
        public void DrawHLine(int x0, int x1, int y, int col) => lw_drawhline(x0, x1, y, col);
        public void DrawLine(int x0, int y0, int x1, int y1, int col) => lw_drawline(x0, y0, x1, y1, col);
        public void DrawCircle(int xc, int yc, int r, int col) => lw_drawcircle(xc, yc, r, col);
        public void DrawCircleFill(int x, int y, int r, int col) => lw_drawcirclefill(x, y, r, col);
        public void DrawRectFill(int x0, int y0, int x1, int y1, int col) => lw_drawrectfill(x0, y0, x1, y1, col);
        public void DrawTile(ref tiletype tile, int x, int y) => lw_drawtile(ref tile, x, y);
        public void DrawTxt(int x, int y, int fg, int bg, string text) => lw_drawtxt(x, y, fg, bg, text);
        /// <summary>
        /// Passes the file path and the caller's tile by ref, and returns the export's int.
        /// </summary>
        public int ExtKlibKpzload(string file, ref tiletype tile) => lw_extklibkpzload(file, ref tile);

        // flags
        public void SetFlag(int flagBit, int value) => lw_setflag(flagBit, value);
        public void SetFlags(int flags) => lw_setflags(flags);
        public int GetFlags() => lw_getflags();
        public bool IsFlagSet(int flagBit) => lw_isflagset(flagBit);

        // emulator camera
        public float GetEmuHAng() => lw_getemuhang();
        public float GetEmuVAng() => lw_getemuvang();
        public float GetEmuDist() => lw_getemudist();
        public void SetEmuHAng(float radians) => lw_setemuhang(radians);
        public void SetEmuVAng(float radians) => lw_setemuvang(radians);
        public void SetEmuDist(float distance) => lw_setemudist(distance);

        // keyboard
        public int GetKeyStatus(int keycode) => lw_getkeystatus(keycode);
        public int GetKeyOnDown(int keycode) => lw_getkeyondown(keycode);
        public int GetKeyOnUp(int keycode) => lw_getkeyonup(keycode);
        public int GetKeyState(int keycode) => lw_getkeystate(keycode);

        // mouse
        public int GetMouButtonIsDown(int button) => lw_getmoubuttonisdown(button);
        public int GetMouButtonOnDown(int button) => lw_getmoubuttonondown(button);
        public int GetMouButtonOnUp(int button) => lw_getmoubuttononup(button);
        public int GetMouDeltaX() => lw_getmoudeltax();
        public int GetMouDeltaY() => lw_getmoudeltay();
        public int GetMouDeltaZ() => lw_getmoudeltaz();
        public int GetMouPosX() => lw_getmouposx();
        public int GetMouPosY() => lw_getmouposy();
        public int GetMouLocation() => lw_getmoulocation();
        /// <summary>
        /// Raw input mode is passed as a bool both ways, and this class keeps no copy of it.
        /// </summary>
        public void SetMouRawInputMode(bool enable) => lw_setmourawinputmode(enable);
        public bool IsMouRawInputMode() => lw_ismourawinputmode();
        /// <summary>
        /// Starts from new vxl_mou_t() and passes it by ref, so each call returns a fresh value.
        /// Any field the export leaves unwritten keeps what the constructor gave it.
        /// </summary>
        public vxl_mou_t GetMouStruct()
        {
            vxl_mou_t mou = new vxl_mou_t();
            lw_getmoustruct(ref mou);
            return mou;
        }

        // space nav
        public void SetNavCount(int count) => lw_setnavcount(count);
        /// <summary>
        /// nav arrives by value and only the parameter is passed by ref, so the export never gets
        /// the caller's own variable.
        /// </summary>
        public void ReplaceNavInputStruct(int index, vxl_nav_t nav) => lw_replacenavinputstruct(index, ref nav);
        /// <summary>
        /// Forwards navID only; IRuntimePromise.SetMouseToNav also has an enable flag, which this
        /// wrapper has no parameter for.
        /// </summary>
        public void SendMouseInputToNav(int navID) => lw_sendmouseinputtonav(navID);
        public void SetNavDeadZone(float deadZone) => lw_setnavdeadzone(deadZone);
        public float GetNavDeadZone() => lw_getnavdeadzone();
        public void SetNavCoordinateSystem(int coordinateSystem) => lw_setnavcoordinatesystem(coordinateSystem);
        public int GetNavCoordinateSystem() => lw_getnavcoordinatesystem();
        /// <summary>
        /// SetNavOrientation takes a navID and returns the export's int, and GetNavOrientation
        /// reads per navID. The dead zone and coordinate system calls above take no id.
        /// </summary>
        public int SetNavOrientation(int navID, float degrees) => lw_setnavorientation(navID, degrees);
        public float GetNavOrientation(int navID) => lw_getnavorientation(navID);
        /// <summary>
        /// (int)axis sends the enum's numeric value. A value the enum doesn't name still casts
        /// through unchanged, so nothing here limits the range.
        /// </summary>
        public float GetNavAxisValue(int navID, VX_NAV_AXIS_CODES axis) => lw_getnavaxisvalue(navID, (int)axis);
        /// <summary>
        /// The button wrappers cast the same way, with navID first and the button second.
        /// </summary>
        public int GetNavButtonIsDown(int navID, VX_NAV_BUTTON_CODES button) => lw_getnavbuttonisdown(navID, (int)button);
        public int GetNavButtonOnDown(int navID, VX_NAV_BUTTON_CODES button) => lw_getnavbuttonondown(navID, (int)button);
        public int GetNavButtonOnUp(int navID, VX_NAV_BUTTON_CODES button) => lw_getnavbuttononup(navID, (int)button);

        // joystick
        public float GetJoyTriggerValue(int joyID, int trigger) => lw_getjoytriggervalue(joyID, trigger);
        public float GetJoyAxisValue(int joyID, int axis) => lw_getjoyaxisvalue(joyID, axis);
        public int GetJoyButtonOnDown(int joyID, int button) => lw_getjoybuttonondown(joyID, button);
        public int GetJoyButtonIsDown(int joyID, int button) => lw_getjoybuttonisdown(joyID, button);
        public int GetJoyButtonOnUp(int joyID, int button) => lw_getjoybuttononup(joyID, button);
        /// <summary>
        /// SetJoyOrientation, SetJoyAPIType, SetJoyDeadZone and SetJoyVibration return the export's
        /// int, like SetNavOrientation, while setters such as SetNavDeadZone hand nothing back.
        /// </summary>
        public int SetJoyOrientation(int joyID, float degrees) => lw_setjoyorientation(joyID, degrees);
        public float GetJoyOrientation(int joyID) => lw_getjoyorientation(joyID);
        public int SetJoyAPIType(int apiType) => lw_setjoyapitype(apiType);
        public int GetJoyAPIType() => lw_getjoyapitype();
        public int SetJoyDeadZone(float deadZone) => lw_setjoydeadzone(deadZone);
        public float GetJoyDeadZone() => lw_getjoydeadzone();
        public int SetJoyVibration(int joyID, float leftMotorSpeed, float rightMotorSpeed) => lw_setjoyvibration(joyID, leftMotorSpeed, rightMotorSpeed);
        /// <summary>
        /// GetJoyAxisInversion returns an int, and SetJoyAxisInversion sends value as an int too,
        /// with joyID first.
        /// </summary>
        public int GetJoyAxisInversion(int joyID, int axis) => lw_getjoyaxisinversion(joyID, axis);
        public void SetJoyAxisInversion(int joyID, int axis, int value) => lw_setjoyaxisinversion(joyID, axis, value);

        // reports, time, maths
        public void Report(LW_REPORTS type, int x, int y, ref vxl_state_t vs) => lw_report((int)type, x, y, ref vs);
        /// <summary>
        /// GetTime and GetDeltaTime read the export on every call; this class stores no clock and
        /// derives neither value from the other.
        /// </summary>
        public double GetTime() => lw_gettime();
        public double GetDeltaTime() => lw_getdeltatime();
        /// <summary>
        /// Pass-throughs with point3d by ref, so any write the export makes lands in the caller's
        /// point; the bool or float comes back separately.
        /// </summary>
        public bool VxlMath_TransformCoordinates(int from, int to, ref point3d point) => lw_vxlmath_transformcoordinates(from, to, ref point);
        public float VxlMath_TransformGetAxis(int worldDirection, int coordinateSystem, ref point3d point) => lw_vxlmath_transformgetaxis(worldDirection, coordinateSystem, ref point);
        /// <summary>
        /// Both vectors go by ref, so the export can change rVec and dVec in place; angle and flag
        /// are passed as given.
        /// </summary>
        public void VxlMath_RotateVectors(float angle, ref point3d rVec, ref point3d dVec, bool flag) => lw_vxlmath_rotatevectors(angle, ref rVec, ref dVec, flag);
    }
}
