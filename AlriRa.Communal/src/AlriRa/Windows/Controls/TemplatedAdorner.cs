using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace AlriRa.Windows.Controls
{
    /// <summary>
    /// An adorner that shows a control template over the adorned element until it is detached.
    /// </summary>
    public sealed class TemplatedAdorner : Adorner
    {
        private readonly Control child;

        public TemplatedAdorner(UIElement adornedElement, ControlTemplate template)
            : base(adornedElement)
        {
            child = new Control { Template = template, IsHitTestVisible = false };
            AddVisualChild(child);
        }

        /// <summary>
        /// Removes the adorner from its layer.
        /// </summary>
        public void Detach()
        {
            AdornerLayer.GetAdornerLayer(AdornedElement)?.Remove(this);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => child;

        protected override Size MeasureOverride(Size constraint)
        {
            child.Measure(AdornedElement.RenderSize);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            child.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
