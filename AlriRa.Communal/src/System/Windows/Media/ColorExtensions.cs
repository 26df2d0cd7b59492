using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace System.Windows.Media;

/// <summary>
/// 提供用于扩展 <see cref="Color"/> 的方法。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class ColorExtensions
{
    /// <summary>
    /// 将指定颜色转换为单色颜色的刷子。
    /// </summary>
    /// <param name="color">要转换的颜色。</param>
    /// <returns>一个单色颜色的刷子。</returns>
    public static SolidColorBrush ToBrush(this Color color) => new(color);

    /// <summary>
    /// 将指定颜色的各个通道（RGBA）组合为一个 32 位整型（以 A 为高八位）。
    /// </summary>
    public static int ToInt32(this Color color) => color.R | (color.G << 8) | (color.B << 16) | (color.A << 24);

    /// <summary>
    /// 将一个 32 位整型（以 A 为高八位）转换为一个颜色。
    /// </summary>
    public static Color ToColor(this int value) => Color.FromArgb((byte)(((long)value & 0xFF000000) >> 24), (byte)(value & 0xFF), (byte)((value & 0xFF00) >> 8), (byte)((value & 0xFF0000) >> 16));
}
