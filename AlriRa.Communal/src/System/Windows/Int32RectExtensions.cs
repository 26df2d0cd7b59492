using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace System.Windows;

/// <summary>
/// 提供用于扩展 <see cref="Int32Rect"/> 的方法。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class Int32RectExtensions
{
    /// <summary>
    /// 获取当前整数矩形的大小。
    /// </summary>
    /// <returns>当前整数矩形的大小。</returns>
    public static Size GetSize(this Int32Rect rect) => new(rect.Width, rect.Height);

    /// <summary>
    /// 获取当前整数矩形左上角位置。
    /// </summary>
    /// <returns>当前整数矩形左上角位置。</returns>
    public static Point GetLocation(this Int32Rect rect) => new(rect.X, rect.Y);
}
