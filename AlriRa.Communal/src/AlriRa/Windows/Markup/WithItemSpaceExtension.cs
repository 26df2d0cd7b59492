using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace AlriRa.Windows.Markup
{
    /// <summary>
    /// <see cref="UniformGrid"/> 网格分隔的标记扩展。
    /// </summary>
    [MarkupExtensionReturnType(typeof(int))]
    public sealed class WithItemSpaceExtension : MarkupExtension
    {
        private readonly double itemSpace;
        private DependencyProperty? dp;

        /// <summary>
        /// 初始化 <see cref="WithItemSpaceExtension"/> 类的新实例。
        /// </summary>
        /// <param name="itemSpace">
        /// 要绑定的网格单元间距。
        /// </param>
        public WithItemSpaceExtension(double itemSpace)
        {
            this.itemSpace = itemSpace;
        }

        /// <inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (serviceProvider is IProvideValueTarget target)
            {
                if (target.TargetObject is DependencyObject)
                {
                    // Any other dependency object is refused, so a grid that is not a UniformGrid
                    // fails when the markup is loaded.
                    var grid = target.TargetObject as UniformGrid
                               ?? throw new NotSupportedException("此标记扩展仅适用于 UniformGrid 及其派生类。");
                    dp = target.TargetProperty as DependencyProperty;
                    if (dp != UniformGrid.RowsProperty && dp != UniformGrid.ColumnsProperty)
                    {
                        throw new NotSupportedException("此标记扩展仅允许应用于 UniformGrid 及其派生类的 Rows 或 Columns 依赖属性。");
                    }

                    // Unloaded detaches the size handler until the grid is loaded again.
                    grid.Unloaded += UniformGrid_Unloaded;
                    grid.Loaded += UniformGrid_Loaded;
                    grid.SizeChanged += UniformGrid_SizeChanged;
                    // On first use ActualHeight or ActualWidth is usually 0, which gives 1; the
                    // SizeChanged handler then corrects the value.
                    return Calculate(dp == UniformGrid.RowsProperty ? grid.ActualHeight : grid.ActualWidth);
                }
            }

            // Returned when there is no target object, as inside a template, so the extension is
            // applied again once the template is used.
            return this;
        }

        /// <summary>
        /// 当 <see cref="UniformGrid"/> 的 <see cref="UniformGrid.SizeChanged"/> 被触发时发生。
        /// </summary>
        /// <param name="sender">事件的源。</param>
        /// <param name="e">事件数据。</param>
        private void UniformGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var grid = sender as UniformGrid;

            // dp is shared by every grid this one instance is applied to, so one instance should
            // only serve a single property.
            if (dp == UniformGrid.RowsProperty)
            {
                if (e.HeightChanged)
                {
                    grid!.SetCurrentValue(dp, Calculate(e.NewSize.Height));
                }
            }
            else if (e.WidthChanged)
            {
                grid!.SetCurrentValue(dp, Calculate(e.NewSize.Width));
            }
        }

        /// <summary>
        /// 当 <see cref="UniformGrid"/> 的 <see cref="UniformGrid.Unloaded"/> 被触发时发生。
        /// </summary>
        /// <param name="sender">事件的源。</param>
        /// <param name="e">事件数据。</param>
        private void UniformGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            (sender as UniformGrid)!.SizeChanged -= UniformGrid_SizeChanged;
        }

        private void UniformGrid_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as UniformGrid)!.SizeChanged -= UniformGrid_SizeChanged;
            (sender as UniformGrid)!.SizeChanged += UniformGrid_SizeChanged;
        }

        /// <summary>
        /// 计算 <see cref="UniformGrid.Rows"/> 或者 <see cref="UniformGrid.Columns"/>
        /// 依赖属性的参数。
        /// </summary>
        /// <param name="widthOrHeight">
        /// <see cref="UniformGrid"/> 的宽度或者高度的数值。
        /// </param>
        /// <returns>
        /// <see cref="int"/>。
        /// </returns>
        private int Calculate(double widthOrHeight)
        {
            // Never less than 1. Example: a width of 250 with an item space of 60 gives (int)4.16
            // = 4 columns. A zero space gives infinity, and the cast of that is not a usable
            // count.
            return Math.Max(1, (int)(widthOrHeight / itemSpace));
        }
    }
}
