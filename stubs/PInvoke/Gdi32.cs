// Stand-in for the PInvoke Win32 wrapper packages: gdi32.dll calls the code makes.
using System.Runtime.InteropServices;

namespace PInvoke
{
    public static class Gdi32
    {
        [DllImport("gdi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteObject(IntPtr hObject);
    }
}
