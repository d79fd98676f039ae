/*
 * Win32 tweaks for WPF windows: topmost placement, a non-activating style and DWM glass. Each
 * reads the window's handle through WindowInteropHelper, which is zero until the window has been
 * shown or its source initialized.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace TELVAREN.Utils.WinAPI
{
    public static class WindowHelper
    {
        /// <summary>
        /// Layout matches the DWM MARGINS structure, so field order must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct MARGINS
        {
            public int cxLeftWidth;
            public int cxRightWidth;
            public int cyTopHeight;
            public int cyBottomHeight;
        }

        static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        const uint SWP_NOSIZE = 0x0001;
        const uint SWP_NOMOVE = 0x0002;
        const uint SWP_NOACTIVATE = 0x0010;
        const int GWL_EXSTYLE = -20;
        const int WS_EX_NOACTIVATE = 0x08000000;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, UIntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("dwmapi.dll")]
        static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS pMarInset);

        public static void SetTopMost(Window window)
        {
            var hwnd = new WindowInteropHelper(window).Handle;
            // Inserting after HWND_TOPMOST (-1) puts the window in the topmost band; the flags
            // keep its position and size and avoid taking focus.
            SetWindowPos(hwnd, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
        }

        public static void SetDeactivated(Window window)
        {
            var hwnd = new WindowInteropHelper(window).Handle;
            // The current extended style is read and OR-ed with WS_EX_NOACTIVATE, so the other
            // extended styles are kept and clicks no longer activate the window.
            var style = NativeWin32.GetWindowLong(hwnd, GWL_EXSTYLE).ToInt64();
            NativeWin32.SetWindowLong(hwnd, GWL_EXSTYLE, new IntPtr(style | WS_EX_NOACTIVATE));
        }

        public static void ExtendGlass(Window window, Thickness margin)
        {
            var hwnd = new WindowInteropHelper(window).Handle;
            // The composition background must be transparent, or the WPF surface covers the glass
            // that DWM draws.
            HwndSource.FromHwnd(hwnd).CompositionTarget.BackgroundColor = Colors.Transparent;
            // Thickness values are truncated to whole pixels; margins of -1 make DWM extend the
            // glass over the whole window.
            var margins = new MARGINS
            {
                cxLeftWidth = (int)margin.Left,
                cxRightWidth = (int)margin.Right,
                cyTopHeight = (int)margin.Top,
                cyBottomHeight = (int)margin.Bottom
            };
            DwmExtendFrameIntoClientArea(hwnd, ref margins);
        }
    }
}
