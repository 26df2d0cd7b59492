using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace System.Windows;

/// <summary>
/// 提供用于扩展 <see cref="UIElement"/> 的方法。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class UIElementExtensions
{
    #region 元素

	/// <summary>
	/// 返回指定坐标系中相对于此元素的位置。
	/// </summary>
	public static Point TranslatePoint(this UIElement element, Point point, UIElement relativeTo, bool swap) => swap ? element.TranslatePoint(point.Swap(), relativeTo) : element.TranslatePoint(point, relativeTo);

    #endregion

    #region SetHoldValue(System.Windows.UIElement,System.Windows.DependencyProperty,System.Object)

    /// <summary>
    /// 设置指定依赖属性的保持值。
    /// </summary>
    /// <param name="element">要操作的元素。</param>
    public static void SetHoldValue(this UIElement element, DependencyProperty dp, object value) => element.BeginAnimation(dp, new AlriRa.Windows.Media.Animation.ObjectAnimation(value));

    /// <summary>
    /// 清除指定依赖属性的保持值。
    /// </summary>
    /// <param name="element">要操作的元素。</param>
    public static void ClearHoldValue(this UIElement element, DependencyProperty dp)
    {
        // The hold value is an animation, so removing it brings back the property's own value;
        // ClearValue would leave the animated value in effect and drop an unrelated local value.
        element.BeginAnimation(dp, null);
    }

    #endregion
}
