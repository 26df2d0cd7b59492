/*
 * Cached boxed copies of each WindowState value, reused wherever an object is needed instead of
 * allocating a new box on each boxing.
 */
using System.Diagnostics.CodeAnalysis;

namespace System.Windows;

public static class WindowStateBoxes
{
    public static readonly object NormalBox = WindowState.Normal;

    public static readonly object MinimizedBox = WindowState.Minimized;

    public static readonly object MaximizedBox = WindowState.Maximized;

    [SuppressMessage("ReSharper", "MustUseReturnValue")]
    public static object Box(this WindowState windowState)
    {
        // A value outside the three named members, such as (WindowState)5, throws
        // InvalidCastException.
        return windowState switch
        {
            WindowState.Normal    => NormalBox,
            WindowState.Minimized => MinimizedBox,
            WindowState.Maximized => MaximizedBox,
            _                     => throw new InvalidCastException()
        };
    }
}
