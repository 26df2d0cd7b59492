using System;
using System.Runtime.InteropServices;

namespace AlriRa.IO
{
    /// <summary>
    /// The shell's known folders, such as the user's Downloads folder.
    /// </summary>
    public static class KnownFolder
    {
        public static readonly Guid Downloads = new Guid("374DE290-123F-4565-9164-39C4925E467B");

        /// <summary>
        /// The folder's path, or null when the shell does not know it.
        /// </summary>
        public static string Get(Guid knownFolder)
        {
            if (SHGetKnownFolderPath(knownFolder, 0, IntPtr.Zero, out IntPtr path) != 0)
            {
                return null;
            }
            try
            {
                return Marshal.PtrToStringUni(path);
            }
            finally
            {
                Marshal.FreeCoTaskMem(path);
            }
        }

        [DllImport("shell32.dll")]
        private static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr ppszPath);
    }
}
