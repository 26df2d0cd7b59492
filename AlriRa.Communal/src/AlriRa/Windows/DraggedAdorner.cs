/*
 * Shows arbitrary content above an adorned element at a point that follows the pointer. The
 * layer's transform for the child is composed from the fixed Offset, then the latest Reposition
 * location, then the standard adorner transform, so the content lands at location plus offset in
 * the adorned element's coordinates.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace AlriRa.Windows
{
    public sealed class DraggedAdorner : Adorner
    {
        #region Offset

        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register("Offset", typeof(Point), typeof(DraggedAdorner), new PropertyMetadata(OnOffsetChanged));

        public Point Offset
        {
            get { return (Point)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        #endregion

        private readonly UIElement child;
        private readonly TranslateTransform offset = new();
        private readonly TranslateTransform location = new();

        protected override int VisualChildrenCount =>
            1;

        static DraggedAdorner()
        {
            // Gives IsHitTestVisible a false default for this type through OverrideUIMetadata.
            IsHitTestVisibleProperty.OverrideUIMetadata<DraggedAdorner>(BooleanBoxes.FalseBox);
        }

        public DraggedAdorner(UIElement adornedElement, object content, Point offset)
            : base(adornedElement)
        {
            // Content that is not already a UIElement is wrapped in a ContentPresenter so it can
            // be measured and arranged as the single child.
            child = content as UIElement ?? new ContentPresenter { Content = content };
            Offset = offset;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            child.Measure(constraint);
            return child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        /// <summary>
        /// The index is ignored because VisualChildrenCount is always one.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return child;
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            // Offset is applied before location. Example: offset (-50, -20) and location (100, 40)
            // put the child's origin at (50, 20) relative to the adorned element.
            GeneralTransformGroup transforms = new();
            transforms.Children.Add(offset);
            transforms.Children.Add(location);
            transforms.Children.Add(base.GetDesiredTransform(transform));
            return transforms;
        }

        /// <summary>
        /// 重定位
        /// </summary>
        /// <param name="position">相对于元素的位置</param>
        public void Reposition(Point position)
        {
            location.SetCurrentValue(TranslateTransform.XProperty, position.X);
            location.SetCurrentValue(TranslateTransform.YProperty, position.Y);

            // With no parent layer yet, only the stored location changes.
            if (Parent is AdornerLayer adornerLayer)
            {
                // 相对于装饰器元素的父元素的坐标系原点做变换
                adornerLayer.Update(AdornedElement);
            }
        }

        /// <summary>
        /// Copies the new Offset into the private transform that GetDesiredTransform places first.
        /// </summary>
        private static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DraggedAdorner adorner)
            {
                Point offset = (Point)e.NewValue;
                adorner.offset.SetCurrentValue(TranslateTransform.XProperty, offset.X);
                adorner.offset.SetCurrentValue(TranslateTransform.YProperty, offset.Y);
            }
        }
    }
}
