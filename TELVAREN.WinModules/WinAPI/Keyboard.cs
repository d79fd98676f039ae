/*
 * Synthesizes keyboard input through keybd_event; a press needs a second call with KeyUp to
 * release the key.
 */
using System;
using System.Runtime.InteropServices;

namespace TELVAREN.Utils.WinAPI
{
    public static class Keyboard
    {
        public enum Keys : byte
        {
            /// <summary>
            /// Virtual-key code of the left Ctrl key.
            /// </summary>
            LeftControl = 0xA2
        }

        [Flags]
        public enum Flags : uint
        {
            None = 0x0000,
            KeyUp = 0x0002
        }

        [DllImport("user32.dll")]
        static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        public static void PressKey(Keys key, Flags flags)
        {
            keybd_event((byte)key, 0, (uint)flags, UIntPtr.Zero);
        }

        // Letters and digits: the virtual-key code is the upper-case character.
        public static void PressKey(char key, Flags flags)
        {
            // 'a' becomes 'A' (0x41), the virtual-key code of the A key; digits '0' to '9' map to
            // 0x30 to 0x39.
            keybd_event((byte)char.ToUpperInvariant(key), 0, (uint)flags, UIntPtr.Zero);
        }
    }
}
