/*
 * Opens or launches a file through the Win32 ShellExecute call, with fallbacks for when Windows
 * has no association for the file type. It first tries the default verb, then "edit", then
 * shell32's OpenAs_RunDLL so the user can pick a program. Any other failure, or failure of every
 * try, throws unless throwOnError is false.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace AlriRa.Diagnostics
{
    public static class Shell
    {
        public static void Execute(string fileName, bool throwOnError = true)
        {
            Execute(fileName, arguments: null, workingDirectory: null, throwOnError);
        }

        public static void Execute(string fileName, string arguments, bool throwOnError = true)
        {
            Execute(fileName, arguments, workingDirectory: null, throwOnError);
        }

        public static void Execute(string fileName, string arguments, string workingDirectory, bool throwOnError = true)
        {
            // A null verb asks ShellExecute for the file type's default action.
            var result = NativeMethods.Execute(IntPtr.Zero, default, fileName, arguments, workingDirectory, NativeMethods.SW_SHOWNORMAL);
            // ShellExecute returns a value above 32 on success and an error code of 32 or less on
            // failure.
            if (result > 32)
            {
                return;
            }

            // Only the no-association error leads to the fallbacks; any other code goes straight
            // to the error handling below.
            if (result == NativeMethods.SE_ERR_NOASSOC)
            {
                result = NativeMethods.Execute(IntPtr.Zero, "edit", fileName, arguments, workingDirectory, NativeMethods.SW_SHOWNORMAL);
                if (result > 32)
                {
                    return;
                }

                // The last try passes only the file name, so the arguments and working directory
                // are not forwarded.
                if (result == NativeMethods.SE_ERR_NOASSOC)
                {
                    // Last chance, try again...
                    result = NativeMethods.Execute(IntPtr.Zero, default, "rundll32.exe", $"shell32.dll, OpenAs_RunDLL {fileName}", default, NativeMethods.SW_SHOWNORMAL);
                    if (result > 32)
                    {
                        return;
                    }
                }
            }

            // With throwOnError set to false, a failure returns without any report.
            if (throwOnError)
            {
                // The parameterless Win32Exception takes the last Win32 error, which SetLastError
                // on the import keeps available.
                throw new InvalidOperationException($"打开/启动“{fileName}”时产生异常。", new Win32Exception());
            }
        }

        private static class NativeMethods
        {
            internal const int SW_SHOWNORMAL = 1;

            internal const int SE_ERR_NOASSOC = 31;

            [DllImport("shell32.dll", EntryPoint = "ShellExecute", SetLastError = true, CharSet = CharSet.Unicode)]
            internal static extern int Execute(IntPtr hWnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);
        }
    }
}
