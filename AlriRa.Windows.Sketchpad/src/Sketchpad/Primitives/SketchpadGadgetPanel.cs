/*
 * Repositions gadget items through render transforms after the grid's normal arrange pass. Items
 * are grouped by the runtime type of their data context. Within each group, horizontal items are
 * stacked left to right and vertical items top to bottom, with a fixed gap between them. An item
 * whose unfrozen transform is not identity keeps that transform.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AlriRa.Windows.Sketchpad.Gadgets;

namespace AlriRa.Windows.Sketchpad.Primitives;

/// <summary>
/// Sketchpad 部件面板。
/// </summary>
public sealed class SketchpadGadgetPanel : Grid
{
    /// <summary>
    /// 间隙。横向和纵向通用。
    /// </summary>
    private const double Spacing = 4;

    /// <summary>
    /// 在页面排列时进行的处理。
    /// </summary>
    /// <param name="arrangeSize">页面实际的大小。</param>
    /// <returns>页面实际使用的大小。</returns>
    /// <inheritdoc/>
    protected override Size ArrangeOverride(Size arrangeSize)
    {
        // The grid arranges its children first, so the ActualWidth and ActualHeight read below
        // come from this pass.
        var result = base.ArrangeOverride(arrangeSize);

        // 处理快捷按钮。每种按钮单独处理。
        var items = from b in this.InternalChildren.OfType<SketchpadGadgetItem>() group b by Grouping(b);
        foreach (var item in items)
        {
            // Offsets restart at zero for each group, so each data type stacks from the panel
            // origin on its own.
            var left = 0d;
            var top = 0d;
            foreach (var element in item)
            {
                var data = element.DataContext as SketchpadGadget;
                // Items without a SketchpadGadget context are skipped and take no space in the
                // stack.
                if (data is null)
                {
                    continue;
                }

                {
                    // 用户的变形请求优先处理。
                    if (element.RenderTransform is { IsFrozen: false } transform)
                    {
                        // An unfrozen non-identity transform is kept, and the item adds nothing to
                        // the offsets.
                        if (!transform.Value.IsIdentity)
                        {
                            continue;
                        }
                    }
                }

                // Arrange values other than these two leave the item's transform untouched.
                switch (data.Arrange)
                {
                    case Gadgets.Arrange.Horizontal:
                        element.SetCurrentValue(RenderTransformProperty, new MatrixTransform(new Matrix(1, 0, 0, 1, left, 0)).Frozen());
                        // For example, widths 40 and 60 give offsets 0 and 44, and the next item
                        // starts at 108.
                        left += element.ActualWidth + Spacing;
                        break;
                    case Gadgets.Arrange.Vertical:
                        element.SetCurrentValue(RenderTransformProperty, new MatrixTransform(new Matrix(1, 0, 0, 1, 0, top)).Frozen());
                        top += element.ActualHeight + Spacing;
                        break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// 计算分组方式。
    /// </summary>
    /// <param name="element">元素。</param>
    /// <returns>分组关键值。</returns>
    private static Type? Grouping(FrameworkElement? element)
        => element?.DataContext?.GetType();

    /// <summary>
    /// 计算纵向位置。
    /// </summary>
    /// <param name="element">元素。</param>
    /// <returns>纵向位置。不可定位就返回无穷大。</returns>
    private static double Ascending(FrameworkElement element)
    {
        var matrix = new Matrix();
        // A frozen transform is not read here, so the default matrix's zero offset is returned for
        // it.
        if (element.RenderTransform is { IsFrozen: false } transform)
        {
            matrix = transform.Value;
            if (!matrix.IsIdentity)
            {
                return double.PositiveInfinity;
            }
        }

        return matrix.OffsetY;
    }
}
