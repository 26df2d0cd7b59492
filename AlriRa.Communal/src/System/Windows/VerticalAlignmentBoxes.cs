/*
 * Cached boxed copies of each VerticalAlignment value. Code that needs an object, such as a
 * dependency property value, can reuse one box per value instead of allocating a new one on each
 * boxing.
 */
using System.Diagnostics.CodeAnalysis;

namespace System.Windows;

public static class VerticalAlignmentBoxes
{
    public static readonly object TopBox = VerticalAlignment.Top;

    public static readonly object CenterBox = VerticalAlignment.Center;

    public static readonly object BottomBox = VerticalAlignment.Bottom;

    public static readonly object StretchBox = VerticalAlignment.Stretch;

    [SuppressMessage("ReSharper", "MustUseReturnValue")]
    public static object Box(this VerticalAlignment alignment)
    {
        // A value outside the four named members, such as (VerticalAlignment)9, throws
        // InvalidCastException.
        return alignment switch
        {
            VerticalAlignment.Top     => TopBox,
            VerticalAlignment.Center  => CenterBox,
            VerticalAlignment.Bottom  => BottomBox,
            VerticalAlignment.Stretch => StretchBox,
            _                         => throw new InvalidCastException()
        };
    }
}
