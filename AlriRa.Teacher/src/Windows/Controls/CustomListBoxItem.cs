/*
 * Defines a ListBoxItem subclass for pen choices. Stroke thickness, dash pattern, an item type, a
 * fill brush and an icon are held as dependency properties, so a template can draw each item from
 * its own values. The static constructor points the item at a default style keyed to its own type.
 * The class stores these values and performs no drawing itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AlriRa.Teacher.Windows.Controls
{
    /// <summary>
    /// 画笔自定义列表项
    /// </summary>
    public class CustomListBoxItem : ListBoxItem
    {
        /// <summary>
        /// 画笔粗细度
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(CustomListBoxItem), new PropertyMetadata(0.0));

        /// <summary>
        /// 画笔样式
        /// </summary>
        public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register(nameof(StrokeDashArray), typeof(DoubleCollection), typeof(CustomListBoxItem), new PropertyMetadata(null));

        /// <summary>
        /// 菜单项类型
        /// </summary>
        public static readonly DependencyProperty ListBoxItemTypeProperty = DependencyProperty.Register(nameof(ListBoxItemType), typeof(ListBoxItemType), typeof(CustomListBoxItem), new PropertyMetadata(ListBoxItemType.Line));

        /// <summary>
        /// 填充背景色
        /// </summary>
        public static readonly DependencyProperty FillBackgroundProperty = DependencyProperty.Register(nameof(FillBackground), typeof(Brush), typeof(CustomListBoxItem), new PropertyMetadata(null));

        /// <summary>
        /// 自定义图标
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(CustomListBoxItem), new PropertyMetadata(null));

        static CustomListBoxItem()
        {
            // Makes WPF look for a style keyed to CustomListBoxItem instead of the ListBoxItem
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomListBoxItem), new FrameworkPropertyMetadata(typeof(CustomListBoxItem)));
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public DoubleCollection StrokeDashArray
        {
            get { return (DoubleCollection)GetValue(StrokeDashArrayProperty); }
            set { SetValue(StrokeDashArrayProperty, value); }
        }

        public ListBoxItemType ListBoxItemType
        {
            get { return (ListBoxItemType)GetValue(ListBoxItemTypeProperty); }
            set { SetValue(ListBoxItemTypeProperty, value); }
        }

        public Brush FillBackground
        {
            get { return (Brush)GetValue(FillBackgroundProperty); }
            set { SetValue(FillBackgroundProperty, value); }
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
    }
}
