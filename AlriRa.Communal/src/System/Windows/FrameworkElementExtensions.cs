/*
 * Detaches an element from its logical parent by testing the parent's kind and clearing the
 * matching children collection, item list or content slot. When no listed kind matches, it falls
 * back to removing an adorner that visually hosts the element. The other two helpers give the
 * element's centre in its own coordinates and test whether the binding engine has disconnected its
 * data context.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace System.Windows;

/// <summary>
/// 提供用于扩展 <see cref="FrameworkElement"/> 的方法。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class FrameworkElementExtensions
{
    /// <summary>
    /// 从其父级元素中移除当前元素。
    /// </summary>
    /// <param name="element">要移除的元素。</param>
    public static void Remove(this FrameworkElement element)
    {
        // A null element or one without a logical parent is left alone.
        if (element is null || element.Parent is not DependencyObject parent)
        {
            return;
        }

        if (parent is Panel panel)
        {
            panel.Children.Remove(element);
            return;
        }

        if (parent is InkCanvas canvas)
        {
            canvas.Children.Remove(element);
            return;
        }

        if (parent is Decorator decorator)
        {
            // A Decorator has a single Child slot, so emptying it removes the element.
            decorator.Child = null;
            return;
        }

        if (parent is ItemsControl itemsControl)
        {
            itemsControl.Items.Remove(element);
            return;
        }

        if (parent is Page page)
        {
            // The content is cleared only when it is this element; any other content leaves the
            // control unchanged.
            if (page.Content == element)
            {
                // SetCurrentValue changes the value without replacing a binding or style that sets
                // ContentProperty.
                page.SetCurrentValue(Page.ContentProperty, null);
            }
            return;
        }

        if (parent is ContentControl contentControl)
        {
            if (contentControl.Content == element)
            {
                contentControl.SetCurrentValue(ContentControl.ContentProperty, null);
            }
            return;
        }

        if (parent is ContentPresenter contentPresenter)
        {
            if (contentPresenter.Content == element)
            {
                contentPresenter.SetCurrentValue(ContentPresenter.ContentProperty, null);
            }
            return;
        }

        // This is reached only for parents of other kinds. GetAdornerLayer can return null, so the
        // removal is skipped when no layer is found.
        if (VisualTreeHelper.GetParent(element) is Adorner adorner)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            layer?.Remove(adorner);
        }
    }

    /// <summary>
    /// 获取当前元素的中心位置。
    /// </summary>
    /// <returns>当前元素的中心位置。</returns>
    public static Point GetCenter(this FrameworkElement element) => new(element.ActualWidth / 2, element.ActualHeight / 2);

    /// <summary>
    /// 确定当前元素的数据上下文是否处于断开状态。
    /// </summary>
    public static bool IsDisconnected(this FrameworkElement element) => element?.DataContext == BindingOperations.DisconnectedSource;
}
