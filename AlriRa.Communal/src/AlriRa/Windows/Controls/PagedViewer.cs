using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace AlriRa.Windows.Controls
{
    /// <summary>
    /// An items control shown a page at a time. Its page size and index, page count and item count
    /// are inherited by the <see cref="DataPager"/> and <see cref="PagedPanel"/> inside it.
    /// </summary>
    public class PagedViewer : ItemsControl
    {
        public static readonly DependencyProperty PageSizeProperty =
            DependencyProperty.Register(nameof(PageSize), typeof(int), typeof(PagedViewer),
                new FrameworkPropertyMetadata(Int32Boxes.NineBox, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPagingChanged));

        public static readonly DependencyProperty PageIndexProperty =
            DependencyProperty.Register(nameof(PageIndex), typeof(int), typeof(PagedViewer),
                new FrameworkPropertyMetadata(Int32Boxes.OneBox, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private static readonly DependencyPropertyKey PageCountPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(PageCount), typeof(int), typeof(PagedViewer),
                new FrameworkPropertyMetadata(Int32Boxes.OneBox, FrameworkPropertyMetadataOptions.Inherits));

        private static readonly DependencyPropertyKey ItemCountPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ItemCount), typeof(int), typeof(PagedViewer),
                new FrameworkPropertyMetadata(Int32Boxes.ZeroBox, FrameworkPropertyMetadataOptions.Inherits, OnPagingChanged));

        public static readonly DependencyProperty PageCountProperty = PageCountPropertyKey.DependencyProperty;

        public static readonly DependencyProperty ItemCountProperty = ItemCountPropertyKey.DependencyProperty;

        public int PageSize { get => (int)GetValue(PageSizeProperty); set => SetValue(PageSizeProperty, value); }

        public int PageIndex { get => (int)GetValue(PageIndexProperty); set => SetValue(PageIndexProperty, value); }

        public int PageCount => (int)GetValue(PageCountProperty);

        public int ItemCount => (int)GetValue(ItemCountProperty);

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            SetValue(ItemCountPropertyKey, Items.Count);
        }

        /// <summary>
        /// At least one page; 20 items of 9 a page give 3.
        /// </summary>
        private static void OnPagingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PagedViewer viewer)
            {
                int pageSize = Math.Max(1, viewer.PageSize);
                viewer.SetValue(PageCountPropertyKey, Math.Max(1, (viewer.ItemCount + pageSize - 1) / pageSize));
            }
        }
    }

    /// <summary>
    /// An item that can stop rendering while it is off the current page.
    /// </summary>
    public interface IRenderable
    {
        bool IsRenderable { get; set; }
    }

    public enum PageStatus
    {
        Normal,
        Loading,
    }
}
