/*
 * Ends a mouse capture held for a popup by capturing the element in Element mode between two
 * releases.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

namespace System.Windows;

/// <summary>
/// 提供用于扩展 <see cref="IInputElement"/> 的方法。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class IInputElementExtensions
{
    /// <summary>
    /// 释放指针的弹出捕获。
    /// </summary>
    public static void ReleasePopupCapture(this IInputElement element)
    {
        Mouse.Capture(element, CaptureMode.None);
        // Element-mode capture replaces whatever capture was in effect.
        Mouse.Capture(element, CaptureMode.Element);
        Mouse.Capture(element, CaptureMode.None);
    }
}
