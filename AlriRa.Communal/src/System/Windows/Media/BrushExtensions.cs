using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace System.Windows.Media;

/// <summary>
/// 提供用于扩展 <see cref="Brush"/> 的方法。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class BrushExtensions
{
    /// <summary>
    /// 将指定字符串转换为刷子。
    /// </summary>
    public static Brush ToBrush(this string hexadecimal) => (Brush)new BrushConverter().ConvertFromString(hexadecimal);
}
