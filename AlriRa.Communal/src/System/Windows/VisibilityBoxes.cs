/*
 * Cached boxed copies of each Visibility value, reused wherever an object is needed instead of
 * allocating a new box on each boxing.
 */
using System.Diagnostics.CodeAnalysis;

namespace System.Windows;

public static class VisibilityBoxes
{
    public static readonly object VisibleBox = Visibility.Visible;

    public static readonly object HiddenBox = Visibility.Hidden;

    public static readonly object CollapsedBox = Visibility.Collapsed;

    [SuppressMessage("ReSharper", "MustUseReturnValue")]
    public static object Box(this Visibility visibility)
    {
        // A value outside the three named members, such as (Visibility)7, throws
        // InvalidCastException.
        return visibility switch
        {
            Visibility.Visible   => VisibleBox,
            Visibility.Hidden    => HiddenBox,
            Visibility.Collapsed => CollapsedBox,
            _                    => throw new InvalidCastException()
        };
    }
}
