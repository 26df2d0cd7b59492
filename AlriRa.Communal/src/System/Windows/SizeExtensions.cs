using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace System.Windows;

/// <summary>
/// 提供用于扩展 <see cref="Size"/> 的方法。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class SizeExtensions
{
    /// <summary>
    /// 将当前大小转换为 <see cref="System.Drawing.Size"/>。
    /// </summary>
    /// <returns>转换后的大小。</returns>
    public static System.Drawing.Size ToSize(this Size size) => new((int)size.Width, (int)size.Height);
}
