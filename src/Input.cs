/*
 * Keeps a static snapshot of the keyboard taken once per frame. UpdateState copies the previous
 * snapshot aside and reads all 256 virtual-key states through Win32. IsKeyDown reads the current
 * snapshot, while WasKeyPressed and WasKeyReleased compare the two snapshots to find edges. A set
 * 0x80 bit means the key is down.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CapstoneProjectCSharp
{
    class Input
    {
        private static byte[] _Keys = new byte[256];
        private static byte[] _LastKeys = new byte[256];

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool GetKeyboardState([Out] byte[] keyStates);
        [DllImport("user32.dll")]
        static extern short GetKeyState(Keys nVirtKey);

        // Update Input State
        //---------------------------
        public static void UpdateState()
        {
            GetKeyState(Keys.None); // Must be called once per frame to reset key inputs (in addition to GetKeyboardState).
            _Keys.CopyTo(_LastKeys, 0);
            GetKeyboardState(_Keys);
        }

        // Keyboard Input Functions
        //---------------------------
        public static bool IsKeyDown(Keys key)
        {
            return ((_Keys[(int)key] & 0x80) != 0);
        }

        public static bool IsLeftMouseClicked()
        {
            // Queries the live button state rather than the snapshot. The 0x8000 high bit of the
            // short means pressed.
            return ((GetKeyState(Keys.LButton) & 0x8000) != 0);
        }

        public static bool WasKeyReleased(Keys key)
        {
            if (((_Keys[(int)key] & 0x80) == 0) && ((_LastKeys[(int)key] & 0x80) != 0))
            {
                // Copying the current state over the last state makes a second query for this key
                // in the same frame return false.
                _LastKeys[(int)key] = _Keys[(int)key];
                return true;
            }
            return false;
        }

        public static bool WasKeyPressed(Keys key)
        {
            if (((_Keys[(int)key] & 0x80) != 0) && ((_LastKeys[(int)key] & 0x80) == 0))
            {
                _LastKeys[(int)key] = _Keys[(int)key];
                return true;
            }
            return false;
        }
    }
}
