using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace System.Windows;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class WindowExtensions
{
    /// <summary>
    /// Brings the window to the foreground the way the taskbar does, so Windows lets it take the
    /// focus from another program.
    /// </summary>
    public static void SwitchToThisWindow(this Window window)
    {
        IntPtr hwnd = new WindowInteropHelper(window).Handle;
        if (hwnd != IntPtr.Zero)
        {
            NativeMethods.SwitchToThisWindow(hwnd, true);
        }
    }

    private static class NativeMethods
    {
        [DllImport("user32.dll")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool fUnknown);
    }
}
