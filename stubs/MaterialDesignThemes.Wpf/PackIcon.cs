// Stand-in for MaterialDesignThemes.Wpf: PackIcon as a plain Control that draws a simple shape for its Kind; no icon font or path data.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>The icon kinds the views name.</summary>
    public enum PackIconKind
    {
        Close,
    }

    /// <summary>A 16 × 16 icon unless sized otherwise, drawn in its Foreground.</summary>
    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register(nameof(Kind), typeof(PackIconKind), typeof(PackIcon), new FrameworkPropertyMetadata(PackIconKind.Close, FrameworkPropertyMetadataOptions.AffectsRender));

        static PackIcon()
        {
            // Its own style key: no theme template is laid over what OnRender draws.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(typeof(PackIcon)));
            WidthProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
            HeightProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
            // A transparent background keeps the whole square hit-testable for mouse handlers.
            BackgroundProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(Brushes.Transparent, FrameworkPropertyMetadataOptions.AffectsRender));
        }

        public PackIconKind Kind
        {
            get => (PackIconKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Size size = RenderSize;
            drawingContext.DrawRectangle(Background, null, new Rect(size));
            double inset = Math.Min(size.Width, size.Height) * 0.25;
            var pen = new Pen(Foreground ?? Brushes.Black, Math.Max(1.0, Math.Min(size.Width, size.Height) / 10));
            switch (Kind)
            {
                case PackIconKind.Close:
                    drawingContext.DrawLine(pen, new Point(inset, inset), new Point(size.Width - inset, size.Height - inset));
                    drawingContext.DrawLine(pen, new Point(size.Width - inset, inset), new Point(inset, size.Height - inset));
                    break;
            }
        }
    }
}
