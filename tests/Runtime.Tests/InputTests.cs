/*
 * Feeds text input lines to a Display through its Input method and checks, after each Frame, what
 * RuntimeVXL reports for the keyboard, mouse, joystick and space navigator. An input line stays in
 * force until the next Input call, and an empty string clears it. So the first Frame after a
 * change shows a pressed or "down" edge, and the next Frame shows the held state, or the released
 * state once input is cleared.
 */
using Sollarex;
using Xunit;

namespace Runtime.Tests
{
    public class InputTests
    {
        [Fact]
        public void Keyboard_PressedHeldReleased()
        {
            using Display display = new Display();
            RuntimeVXL vx = display.Vx;
            int a = (int)VX_KEYS.KB_A;

            display.Input("key 30\n");
            display.Frame();
            // After the line "key 30" and one frame, KB_A reads as held and pressed this frame,
            // and its key state is 1.
            Assert.Equal((true, true, false, 1), (vx.GetKey(a), vx.GetKeyDown(a), vx.GetKeyUp(a), vx.GetKeyState(a)));
            display.Frame();
            // No new input was given, so the same line still holds: the key is still down but no
            // longer new, and its state becomes 3.
            Assert.Equal((true, false, false, 3), (vx.GetKey(a), vx.GetKeyDown(a), vx.GetKeyUp(a), vx.GetKeyState(a)));
            display.Input("");
            display.Frame();
            // Clearing the input gives a release edge on the next frame, with state 2.
            Assert.Equal((false, false, true, 2), (vx.GetKey(a), vx.GetKeyDown(a), vx.GetKeyUp(a), vx.GetKeyState(a)));
        }

        [Fact]
        public void Mouse_PositionMovesAndButtons()
        {
            using Display display = new Display();
            RuntimeVXL vx = display.Vx;

            display.Input("mouse 100 50\n");
            display.Frame();
            display.Input("mouse 112 47 -1 2\n");
            display.Frame();

            Assert.Equal(new[] { 112, 47 }, vx.GetMouseScreenPos());
            // The mouse position is the change since the last frame: 112 − 100 = 12 and 47 − 50 =
            // −3. The line's third field, −1, comes back as the third value.
            Assert.Equal(new[] { 12f, -3f, -1f }, vx.GetMousePosition());
            // The fourth field, 2, presses button 1 only, which matches butState 2 with
            // prevButState 0.
            Assert.True(vx.GetMouseButton(1) && vx.GetMouseButtonDown(1) && !vx.GetMouseButton(0));
            vxl_mou_t state = vx.GetMouseState();
            Assert.Equal((112, 2, 0, 1), (state.xPos, state.butState, state.prevButState, vx.GetMouseLocation()));
            display.Input("mouse 112 47\n");
            display.Frame();
            // A mouse line with no button field releases button 1 on the next frame.
            Assert.True(vx.GetMouseButtonUp(1));
        }

        [Fact]
        public void Joystick_ButtonsSticksAndTriggers()
        {
            using Display display = new Display();
            RuntimeVXL vx = display.Vx;

            display.Input("joy 1 4 255 0 32767 -16384 1000 0\n");
            // The inversion is set before the frame runs, so the very first reading of axis 0
            // already turns 32767 into −1.
            vx.SetJoyAxisInversion(1, 0, 1);
            display.Frame();

            // The button field 4 presses button 2 of joystick 1 and no other.
            Assert.True(vx.GetButton(2, 1) && vx.GetButtonDown(2, 1) && !vx.GetButton(2, 0));
            Assert.Equal(-1f, vx.GetAxis(0, 1));
            // −16384 reads as about −0.5, checked to three decimal places.
            Assert.Equal(-0.5f, vx.GetAxis(1, 1), 3);
            Assert.Equal(0f, vx.GetAxis(2, 1)); // inside the dead zone
            // The line's 255 and 0 come back as axes 4 and 5, reading 1 and 0.
            Assert.Equal((1f, 0f), (vx.GetAxis(4, 1), vx.GetAxis(5, 1)));
            Assert.Equal(1, vx.GetJoyAxisInversion(1, 0));
            display.Input("");
            display.Frame();
            Assert.True(vx.GetButtonUp(2, 1));
        }

        [Fact]
        public void SpaceNav_PositionRotationButtons_AndTheMouseAsNav()
        {
            using Display display = new Display();
            RuntimeVXL vx = display.Vx;

            display.Input("nav 0 5 -2 1 0.1 0.2 0.5 1\n");
            display.Frame();
            Assert.Equal(new[] { 5f, -2f, 1f }, vx.GetSpaceNavPosition());
            Assert.Equal(new[] { 0.1f, 0.2f, 0.5f }, vx.GetSpaceNavRotation());
            // The nav line gives device 0, then a position, then a rotation, then a button field
            // of 1, which presses button 0.
            Assert.True(vx.GetSpaceNavButton(0) && vx.GetSpaceNavButtonDown(0) && !vx.GetSpaceNavButton(1));

            display.Input("mouse 10 20 0 2\n");
            vx.SetMouseToNav(true, 0);
            display.Frame();
            display.Frame(); // the nav takes the mouse as the last frame left it
            // The mouse line's fields 10, 20 and 0 become the nav position.
            Assert.Equal(new[] { 10f, 20f, 0f }, vx.GetSpaceNavPosition());
            // The mouse button field 2 shows up as nav button 1.
            Assert.True(vx.GetSpaceNavButton(1));
        }

        [Theory]
        [InlineData(3, 0, 3)]
        [InlineData(4, 1, 0)]
        [InlineData(-1, 1, 0)]
        public void SpaceNavInternalID_TakesTheFourDevices(int id, int result, int current)
        {
            using Display display = new Display();

            // ID 3 is taken and returns 0. Both 4 and −1 return 1 and leave the current ID at 0.
            Assert.Equal(result, display.Vx.SetSpaceNavInternalID(id));
            Assert.Equal(current, display.Vx.GetSpaceNavInternalID());
        }
    }
}
