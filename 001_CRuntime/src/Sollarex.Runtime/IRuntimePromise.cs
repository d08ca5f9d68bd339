/*
 * Declares a contract with no bodies and no state. It holds signatures for loading and the frame
 * loop, display settings, 3D drawing, keyboard, mouse, joystick and space-nav input, logging and
 * menus, and the emulator window and recording. Its drawing calls take point3d, poltex and
 * tiletype values but never a vxl_state_t, unlike the LedHostCS wrappers, so a caller of the
 * interface never handles that state. Neither LedHostCS nor LedWinCS implements it, so any call
 * order it needs is set by whichever class does.
 */
using System;
using System.Collections.Generic;

namespace Sollarex
{
    // The common runtime API (GetFeatures lists it from "Load" on); RuntimeVXL keeps it over LedHost.dll and LedWin.dll
    public interface IRuntimePromise
    {
        // Loading, initialising and the frame loop
        string Load();
        void Unload();
        bool isLoaded();
        string GetDLLPathInfo();
        void SetProgramName(string name);
        string GetVersion();
        string GetIVersion();
        double GetTime();
        double GetDeltaTime();
        /// <summary>
        /// Optional-argument defaults are taken from the static type at the call site. A call
        /// through IRuntimePromise that leaves out type therefore sends 0, whatever default an
        /// implementing class declares. The same holds for sphereCount and hasFollowupButton below.
        /// </summary>
        void Initialise(int type = 0);
        void Shutdown();
        bool isInitialised();
        void SetVXUBridgeFlags(int flags);
        int GetVXUBridgeFlags();
        int FrameStart();
        void FrameEnd();
        /// <summary>
        /// A HashSet holds each feature name at most once; whether lookups ignore case depends on
        /// the comparer the implementer builds it with.
        /// </summary>
        HashSet<string> GetFeatures();
        long GetDLLVersion();
        string GetSDKVersion();

        // Display settings
        bool SetDisplay2D(int hibernateLeds);
        bool SetDisplay3D();
        void SetRPMValue(int rpmValue);
        int GetRPMValue();
        int GetRPMMaxValue();
        void SetCentralRotationOffset(int newAngleDegree);
        int GetCentralRotationOffset();
        void SetAspectRatio(float aspx, float aspy, float aspz);
        float[] GetAspectRatio();
        int[] GetLEDSizeDimensions();
        void SetColorMode(int colour);
        int GetColorMode();
        int GetClipShape();
        void SetClipShape(int newValue);
        void SetDotSize(int dotSize);
        int GetDotSize();
        void SetGamma(float gamma);
        float GetGamma();
        void SetDensity(float density);
        float GetDensity();
        void SetDitherMode(int value);
        int GetDitherMode();
        void SetTextureFilterMode(int value);
        int GetTextureFilterMode();
        void DisableNormalLighting();
        void SetNormalLighting(float aspx, float aspy, float aspz);

        // Drawing
        void DrawGuidelines();
        /// <summary>
        /// ref point3d parameters hand the callee the caller's variables themselves, so callers
        /// must pass assignable variables, not expressions or properties, and any write the callee
        /// makes lands in those variables.
        /// </summary>
        void DrawLetters(ref point3d pp, ref point3d pr, ref point3d pd, int col, byte[] text);
        void DrawBox(ref point3d min, ref point3d max, int fill, int colour);
        /// <summary>
        /// Each array comes with its own count instead of relying on Length, so the signature lets
        /// a caller pass a buffer that is only partly filled.
        /// </summary>
        void DrawTexturedMesh(ref tiletype texture, poltex[] vertices, int vertice_count, int[] indices, int indice_count, int flags);
        void DrawUntexturedMesh(poltex[] vertices, int vertice_count, int[] indices, int indice_count, int flags, int colour);
        void DrawLitTexturedMesh(ref tiletype texture, poltex[] vertices, int vertice_count, int[] indices, int indice_count, int flags, int ambient_col);
        void DrawSphereBulk(poltex[] vertices, float radius);
        /// <summary>
        /// DrawSphereBulk has no count at all; this overload adds one, which defaults to -1 when
        /// left out on a call through this interface.
        /// </summary>
        void DrawSphereBulkCnt(poltex[] vertices, float radius, int sphereCount = -1);
        void DrawSphere(ref point3d position, float radius, int issol, int colour);
        void DrawVoxel(ref point3d position, int col);
        /// <summary>
        /// ref on an array lets the callee make the caller's variable point at another array, not
        /// just change its elements. DrawVoxelBatch takes one int colour, while DrawVoxels takes a
        /// ref int[] of colours.
        /// </summary>
        void DrawVoxelBatch(ref point3d[] positions, int voxel_count, int colour);
        void DrawVoxels(ref point3d[] positions, int voxel_count, ref int[] colours);
        void DrawCube(ref point3d pp, ref point3d pr, ref point3d pd, ref point3d pf, int flags, int col);
        /// <summary>
        /// Takes two point3d by ref, whereas LedHostCS.DrawLine takes six separate floats plus a
        /// vxl_state_t.
        /// </summary>
        void DrawLine(ref point3d min, ref point3d max, int col);
        void DrawPolygon(pol_t[] pt, int pt_count, int col);
        void DrawPolygonTextured(poltex[] pt, ref tiletype texture, int pt_count, int col);
        void DrawHeightmap(ref tiletype texture, ref point3d pp, ref point3d pr, ref point3d pd, ref point3d pf, int colorkey, int min_height, int flags);
        void DrawPVox(int depthX, int heightY, int angleZ, int col);
        void DrawPBox(int depthX0, int heightY0, int angleZ0, int depthX1, int heightY1, int angleZ1, int col);
        void DrawPText(ref tiletype custFont, int depthX, int heightY, int angleZ, int size, int col, string msg);
        int DrawQuad(ref tiletype texture, ref point3d pos, float width, float height, float yawDegrees, float pitchDegrees, float rollDegrees, int hexColour, float uValue, float vValue);
        int LoadImg2Tile(string filePath, ref tiletype TileToPopulate);
        /// <summary>
        /// Same shape as LedWinCS.VxlMath_TransformCoordinates: two ints and a ref point3d,
        /// returning bool. Besides that bool, the only way a result reaches the caller is through
        /// the ref argument.
        /// </summary>
        bool Transform3DCoordinates(int FROM, int TO, ref point3d values);
        float TransformGet3DAxis(int WorldDirection, int CoordinateSystem, ref point3d value);

        // Keyboard and mouse
        int GetKeyState(int keycode);
        /// <summary>
        /// GetKeyState returns an int, while GetKey, GetKeyUp and GetKeyDown return bool; the
        /// LedWinCS keyboard wrappers all return int.
        /// </summary>
        bool GetKey(int keycode);
        bool GetKeyUp(int keycode);
        bool GetKeyDown(int keycode);
        double GetKeyDownTime(int keycode);
        float[] GetMousePosition();
        bool GetMouseButton(int button);
        bool GetMouseButtonDown(int button);
        bool GetMouseButtonUp(int button);
        int[] GetMouseScreenPos();
        vxl_mou_t GetMouseState();
        int GetMouseLocation();
        void SetMouseToNav(bool enable, int NavID);
        void SetMouseInputToRaw(bool enable);
        bool IsMouseInputRaw();

        // Joystick
        bool GetButton(int button, int joyID);
        /// <summary>
        /// Argument order here is button first, then joyID, the reverse of LedWinCS's joystick
        /// wrappers, which take joyID first. Both are int, so a swapped call still compiles.
        /// </summary>
        bool GetButtonOnDown(int button, int joyID);
        bool GetButtonDown(int button, int joyID);
        bool GetButtonUp(int button, int joyID);
        /// <summary>
        /// GetAxis also puts joyID last, while LedWinCS.GetJoyAxisValue takes joyID first.
        /// </summary>
        float GetAxis(int axis, int joyID);
        int SetJoyOrientation(int joyID, float orientationDegrees);
        float GetJoyOrientation(int joyID);
        int SetJoyAPI(int joyAPIType);
        int GetJoyAPI();
        int SetJoyDeadZone(float newJoyDeadZoneValue);
        float GetJoyDeadZone();
        int SetJoyVibration(int joyID, float leftMotorSpeed, float rightMotorSpeed);
        int GetJoyAxisInversion(int joyID, int axisCode);
        void SetJoyAxisInversion(int joyID, int axisCode, int value);

        // Space nav
        float[] GetSpaceNavPosition();
        float[] GetSpaceNavRotation();
        bool GetSpaceNavButton(int buttonID);
        bool GetSpaceNavButtonDown(int buttonID);
        bool GetSpaceNavButtonUp(int buttonID);
        /// <summary>
        /// Takes no device id, whereas LedWinCS.SetNavOrientation takes a navID as well as the
        /// degrees.
        /// </summary>
        int SetSpaceNavOrientation(float degrees);
        float GetSpaceNavOrientation();
        void SetSpaceNavDeadZone(float newDeadZoneValue);
        float GetSpaceNavDeadZone();
        int SetSpaceNavInternalID(int newSpaceNavIndex);
        int GetSpaceNavInternalID();
        void SetSpaceNavCoordinateSystem(int newCoordinateSystem);
        int GetSpaceNavCoordinateSystem();

        // Sound, logging and menus
        float GetVolume();
        void LogToFile(string msg);
        void LogToScreen(int x, int y, string Text);
        void LogToScreenExt(int x, int y, int colFG, int colBG, string Text);
        void MenuReset(MenuUpdateHandler menuUpdate, IntPtr userdata);
        void MenuAddTab(string text, int x, int y, int width, int height);
        void MenuAddText(int id, string text, int x, int y, int width, int height, int colour);
        void MenuAddButton(int id, string text, int x, int y, int width, int height, int colour, int position);
        void MenuAddVerticleSlider(int id, string text, int x, int y, int width, int height, int colour, double initial_value, double min, double max, double minor_step, double major_step);
        void MenuAddHorizontalSlider(int id, string text, int x, int y, int width, int height, int colour, double initial_value, double min, double max, double minor_step, double major_step);
        void MenuAddEdit(int id, string text, int x, int y, int width, int height, int colour, bool hasFollowupButton = false);
        void MenuUpdateItem(int id, string st, int down, double v);

        // Emulator window and recording
        void SetEmuWindowPos(int xPos, int yPos);
        void SetEmuWindowRes(int xRes, int yRes);
        int[] GetEmuWindowInfo();
        /// <summary>
        /// These setters return a float, while LedWinCS.SetEmuHAng, SetEmuVAng and SetEmuDist
        /// return void.
        /// </summary>
        float SetEmulatorHorizontalAngle(float radians);
        float SetEmulatorVerticalAngle(float radians);
        float SetEmulatorDistance(float distance);
        float GetEmulatorHorizontalAngle();
        float GetEmulatorVerticalAngle();
        float GetEmulatorDistance();
        bool IsLedWinFocused();
        void StartRecording(string filename, int fps);
        void EndRecording();
        void GetVCB(string filename, int fps);
        /// <summary>
        /// Returns an int, the same return type as LedHostCS.SavePly.
        /// </summary>
        int ExportPLY(string filename);
    }
}
