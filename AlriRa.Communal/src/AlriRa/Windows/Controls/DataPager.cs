using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AlriRa.Windows.Controls
{
    /// <summary>
    /// Represents a pager that can display pages of data in an item control.
    /// </summary>
    public sealed class DataPager : Control
    {
        /// <summary>
        /// Identifies the <see cref="PageSize"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty =
            PagedViewer.PageSizeProperty.AddOwner(typeof(DataPager), new FrameworkPropertyMetadata(
                Int32Boxes.NineBox, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnUnchangeableChanged));

        /// <summary>
        /// Identifies the <see cref="PageIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageIndexProperty =
            PagedViewer.PageIndexProperty.AddOwner(typeof(DataPager), new FrameworkPropertyMetadata(
                Int32Boxes.OneBox, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnUnchangeableChanged));

        /// <summary>
        /// Identifies the <see cref="PageCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageCountProperty =
            PagedViewer.PageCountProperty.AddOwnerR(typeof(DataPager), new FrameworkPropertyMetadata(
                Int32Boxes.OneBox, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnChangeableChanged));

        /// <summary>
        /// Identifies the <see cref="ItemCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemCountProperty =
            PagedViewer.ItemCountProperty.AddOwnerR(typeof(DataPager), new FrameworkPropertyMetadata(
                Int32Boxes.ZeroBox, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnChangeableChanged));

        /// <summary>
        /// Identifies the <see cref="NumericButtonCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NumericButtonCountProperty =
            DependencyProperty.Register(nameof(NumericButtonCount), typeof(int), typeof(DataPager),
                new PropertyMetadata(Int32Boxes.FiveBox, OnChangeableChanged));

        private static readonly DependencyPropertyKey NumericsPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(Numerics), typeof(ReadOnlyObservableCollection<int>), typeof(DataPager),
                new PropertyMetadata(default, default, CoerceNumerics));

        /// <summary>
        /// Identifies the <see cref="CornerRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            Border.CornerRadiusProperty.AddOwner(typeof(DataPager), new FrameworkPropertyMetadata(new CornerRadius(8)));

        /// <summary>
        /// Identifies the <see cref="Numerics"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NumericsProperty = NumericsPropertyKey.DependencyProperty;

        /// <summary>
        /// This is the mutable backing store for Numerics. Callers see it only through the
        /// read-only wrapper.
        /// </summary>
        private readonly BulkObservableCollection<int> numerics = new BulkObservableCollection<int>();

        /// <summary>
        /// Gets the number of containers to display on each page.
        /// </summary>
        public int PageSize => (int)GetValue(PageSizeProperty);

        /// <summary>
        /// Gets the page number of each page.
        /// </summary>
        public int PageIndex => (int)GetValue(PageIndexProperty);

        /// <summary>
        /// Gets the number of pages after data paging.
        /// </summary>
        public int PageCount => (int)GetValue(PageCountProperty);

        /// <summary>
        /// Gets the total number of documents in the source collection.
        /// </summary>
        public int ItemCount => (int)GetValue(ItemCountProperty);

        /// <summary>
        /// Gets or sets the number of numeric buttons that can be displayed at most.
        /// </summary>
        public int NumericButtonCount { get => (int)GetValue(NumericButtonCountProperty); set => SetValue(NumericButtonCountProperty, value); }

        /// <summary>
        /// Gets the read-only collection of the numbers displayed in the numeric buttons.
        /// </summary>
        public ReadOnlyObservableCollection<int> Numerics { get => (ReadOnlyObservableCollection<int>)GetValue(NumericsProperty); private set => SetValue(NumericsPropertyKey, value); }

        /// <summary>
        /// Gets or sets the radius of the corners on the page indicator.
        /// </summary>
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

        static DataPager()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DataPager), new FrameworkPropertyMetadata(typeof(DataPager)));
            // The pager itself takes no focus. Only elements in its template can.
            FocusableProperty.OverrideFrameworkMetadata<DataPager>(BooleanBoxes.FalseBox);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPager" /> class.
        /// </summary>
        public DataPager() => CoerceValue(NumericsProperty);

        /// <summary>
        /// Picks a window of page numbers centred on PageIndex, clamped to 1..PageCount. With 20
        /// pages and 5 buttons: page 10 gives 8..12, page 19 gives 16..20 and page 1 gives 1..5.
        /// With 0 pages the window is empty.
        /// </summary>
        private void InvalidateNumerics()
        {
            int pageCount = PageCount;
            // There are never more buttons than pages. For example, 3 pages with 5 buttons gives
            // 1..3.
            int numericCount = Math.Min(pageCount, NumericButtonCount);
            int numericIndex = PageIndex - numericCount / 2;

            // Shifts the window left so that it ends on the last page. For example, 20 - 5 + 1 =
            // 16 gives 16..20.
            if (numericIndex > pageCount - numericCount) numericIndex = pageCount - numericCount + 1;
            if (numericIndex < 1) numericIndex = 1;

            numerics.Reset(Enumerable.Range(numericIndex, numericCount));
        }

        /// <summary>
        /// PageSize and PageIndex may only arrive by inheritance from an ancestor. A local value,
        /// style or binding set on the pager throws, so they stay read-only here.
        /// </summary>
        private static void OnUnchangeableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.GetNewValueSource() != BaseValueSource.Inherited)
                throw new InvalidOperationException();

            ((DataPager)d).InvalidateNumerics();
        }

        private static void OnChangeableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DataPager)d).InvalidateNumerics();
        }

        /// <summary>
        /// Every coercion wraps the same backing collection, so Numerics picks up later Reset calls
        /// without being set again.
        /// </summary>
        private static object CoerceNumerics(DependencyObject d, object baseValue)
        {
            return new ReadOnlyObservableCollection<int>(((DataPager)d).numerics);
        }
    }
}
