// Stand-in for the PInvoke Win32 wrapper packages: user32.dll calls the code makes.
using System.Runtime.InteropServices;

namespace PInvoke
{
    public static class User32
    {
        /// <summary>The nIndex values of GetWindowLong / SetWindowLongPtr.</summary>
        public enum WindowLongIndexFlags : int
        {
            GWL_EXSTYLE = -20,
        }

        /// <summary>Extended window styles (WS_EX_*).</summary>
        [Flags]
        public enum WindowStylesEx : uint
        {
            WS_EX_TRANSPARENT = 0x00000020,
        }

        [DllImport("user32.dll", EntryPoint = "GetWindowLongW", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, WindowLongIndexFlags nIndex);

        /// <summary>
        /// SetWindowLongPtrW in a 64-bit process; in a 32-bit one user32 has no such export (the
        /// header maps it to SetWindowLongW), so that is called instead.
        /// </summary>
        public static nint SetWindowLongPtr(IntPtr hWnd, WindowLongIndexFlags nIndex, nint dwNewLong) =>
            IntPtr.Size == 8
                ? SetWindowLongPtr64(hWnd, nIndex, dwNewLong)
                : SetWindowLong32(hWnd, nIndex, (int)dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW", SetLastError = true)]
        private static extern nint SetWindowLongPtr64(IntPtr hWnd, WindowLongIndexFlags nIndex, nint dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongW", SetLastError = true)]
        private static extern int SetWindowLong32(IntPtr hWnd, WindowLongIndexFlags nIndex, int dwNewLong);
    }
}
