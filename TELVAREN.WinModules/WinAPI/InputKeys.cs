/*
 * Lays out six unsigned 32-bit fields back to back with one-byte packing for native interop.
 */
using System.Runtime.InteropServices;

namespace TELVAREN.Utils.WinAPI
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct InputKeys
    {
        public uint type;
        public uint wVk;
        public uint wScan;
        public uint dwFlags;
        public uint time;
        public uint dwExtra;
    }
}
