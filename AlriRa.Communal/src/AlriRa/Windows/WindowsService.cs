/*
 * Adds an attached property to Window whose change callback adds WindowProc as a message hook on
 * the window's HwndSource.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace AlriRa.Windows
{
    public static partial class WindowsService
    {
        public static bool GetIgnoreTaskbarOnMaximize(this Window obj) => (bool)obj.GetValue(IgnoreTaskbarOnMaximizeProperty);
        public static void SetIgnoreTaskbarOnMaximize(this Window obj, bool value) => obj.SetValue(IgnoreTaskbarOnMaximizeProperty, value);

        public static readonly DependencyProperty IgnoreTaskbarOnMaximizeProperty = DependencyProperty.RegisterAttached("IgnoreTaskbarOnMaximize", typeof(bool), typeof(WindowsService),
            new PropertyMetadata(false, (d, e) =>
            {
                if (d is Window window)
                {
                    // EnsureHandle creates the native window even before it is shown, so the hook
                    // can be added before the window appears.
                    IntPtr hwnd = new WindowInteropHelper(window).EnsureHandle();
                    var hsource = HwndSource.FromHwnd(hwnd);
                    hsource.AddHook(WindowProc);
                }
                else if (!d.IsInDesignMode())
                {
                    // Attaching the property to anything other than a Window throws, except in the
                    // designer.
                    throw new InvalidOperationException();
                }
            }));
    }
}
