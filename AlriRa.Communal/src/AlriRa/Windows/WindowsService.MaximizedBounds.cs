using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace AlriRa.Windows
{
    public static partial class WindowsService
    {
        private const int WM_GETMINMAXINFO = 0x0024;
        private const int MONITOR_DEFAULTTONEAREST = 2;

        /// <summary>
        /// Sets the maximized bounds of the window: the whole monitor when IgnoreTaskbarOnMaximize
        /// is true, otherwise the monitor's work area, so the taskbar stays visible.
        /// </summary>
        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_GETMINMAXINFO && HwndSource.FromHwnd(hwnd)?.RootVisual is Window window)
            {
                // GetMonitorInfo fails unless cbSize holds the structure's size, and the Win32
                // call uses it to tell which structure layout it was given.
                var info = new MONITORINFO { cbSize = Marshal.SizeOf<MONITORINFO>() };
                // DEFAULTTONEAREST always yields a monitor, even for a window lying off every
                // screen. If GetMonitorInfo fails, handled stays false and the default maximized
                // bounds apply.
                if (GetMonitorInfo(MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST), ref info))
                {
                    RECT bounds = window.GetIgnoreTaskbarOnMaximize() ? info.rcMonitor : info.rcWork;
                    var mmi = Marshal.PtrToStructure<MINMAXINFO>(lParam);
                    // ptMaxPosition is measured from the monitor's top-left corner, not in screen
                    // coordinates. For a monitor starting at x=1920 with a 40-pixel taskbar on its
                    // left, the work area starts at 1960, giving 40.
                    mmi.ptMaxPosition.x = bounds.left - info.rcMonitor.left;
                    mmi.ptMaxPosition.y = bounds.top - info.rcMonitor.top;
                    mmi.ptMaxSize.x = bounds.right - bounds.left;
                    mmi.ptMaxSize.y = bounds.bottom - bounds.top;
                    Marshal.StructureToPtr(mmi, lParam, true);
                    handled = true;
                }
            }
            // Zero is the reply a handled WM_GETMINMAXINFO expects.
            return IntPtr.Zero;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, int dwFlags);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// PtrToStructure reads fields by position, so this order and size must match the Win32
        /// MINMAXINFO layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        /// <summary>
        /// Field order must match the Win32 MONITORINFO layout, because cbSize is set from this
        /// struct's size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }
    }
}
