/*
 * Declares keyboard input structures and a hook callback signature for native calls; INPUT fixes
 * its size at 28 bytes, with the keyboard data starting at byte 4.
 */
using System;
using System.Runtime.InteropServices;


namespace TELVAREN.Utils.WinAPI
{

    public struct KEYBDINPUT
    {
        public ushort wVk;
        public ushort wScan;
        public uint dwFlags;
        public long time;
        public uint dwExtraInfo;
    }

    [StructLayout(LayoutKind.Explicit, Size = 28)]
    public struct INPUT
    {
        [FieldOffset(0)]
        public uint type;
        [FieldOffset(4)]
        public KEYBDINPUT ki;
    }

    public delegate int HookProc(int code, IntPtr wParam, IntPtr lParam);

}
