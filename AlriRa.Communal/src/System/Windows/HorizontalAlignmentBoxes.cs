/*
 * Cached boxed copies of each HorizontalAlignment value. Code that needs an object, such as a
 * dependency property value, can reuse one box per value instead of allocating a new one on each
 * boxing.
 */
using System.Diagnostics.CodeAnalysis;

namespace System.Windows;

public static class HorizontalAlignmentBoxes
{
    public static readonly object LeftBox = HorizontalAlignment.Left;

    public static readonly object CenterBox = HorizontalAlignment.Center;

    public static readonly object RightBox = HorizontalAlignment.Right;

    public static readonly object StretchBox = HorizontalAlignment.Stretch;

    [SuppressMessage("ReSharper", "MustUseReturnValue")]
    public static object Box(this HorizontalAlignment alignment)
    {
        // A value outside the four named members, such as (HorizontalAlignment)9, throws
        // InvalidCastException.
        return alignment switch
        {
            HorizontalAlignment.Left    => LeftBox,
            HorizontalAlignment.Center  => CenterBox,
            HorizontalAlignment.Right   => RightBox,
            HorizontalAlignment.Stretch => StretchBox,
            _                           => throw new InvalidCastException()
        };
    }
}
