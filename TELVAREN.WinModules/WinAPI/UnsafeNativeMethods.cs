/*
 * Window repaint helpers for WinForms message handling, plus the WM_MOVING message id.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TELVAREN.Utils.WinAPI
{
    public static class UnsafeNativeMethods
    {
        /// <summary>
        /// Sent to a window while the user drags it.
        /// </summary>
        public const int WM_MOVING = 0x0216;

        const uint RDW_INVALIDATE = 0x0001;
        const uint RDW_ERASE = 0x0004;
        const uint RDW_ALLCHILDREN = 0x0080;
        const uint RDW_UPDATENOW = 0x0100;

        [DllImport("user32.dll")]
        static extern bool RedrawWindow(IntPtr hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, uint flags);

        public static bool ReDrawWindow(Message m)
        {
            // Invalidates the whole window and its children, erases the background and repaints
            // immediately rather than waiting for WM_PAINT.
            return RedrawWindow(m.HWnd, IntPtr.Zero, IntPtr.Zero, RDW_INVALIDATE | RDW_ERASE | RDW_ALLCHILDREN | RDW_UPDATENOW);
        }
    }
}
