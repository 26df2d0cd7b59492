/*
 * Lets any FrameworkElement marked with AllowDrag be dragged. A left press captures the mouse and
 * hooks move, release and capture-loss handlers. The first move builds a DraggedAdorner holding a
 * scaled snapshot of the element and adds it to the window's adorner layer; later moves reposition
 * it and raise Move. Release raises Drop only while the window's inherited IsDragging flag is set,
 * then Cleanup unhooks the handlers, clears the flag and removes the adorner, while a double click
 * raises Drop at once.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using AlriRa.Windows.Media;

using WM = System.Windows.Media;

namespace AlriRa.Windows
{
    public static class DragDropService
    {
        /// <summary>
        /// Thumbnail margin; with ActualWidth and ActualHeight it fixes the thumbnail's outer size
        /// at 229 by 136, which the drag offset in Dragable_MouseMove depends on.
        /// </summary>
        private const double Margin = 8;
        private const double ActualWidth = 213.0;
        private const double ActualHeight = 120.0;

        #region AllowDrag

        public static readonly DependencyProperty AllowDragProperty =
            DependencyProperty.RegisterAttached("AllowDrag", typeof(bool), typeof(DragDropService), new PropertyMetadata(default(bool), OnAllowDragChanged));

        public static bool GetAllowDrag(this DependencyObject obj)
            => (bool)obj.GetValue(AllowDragProperty);
        public static void SetAllowDrag(this DependencyObject obj, bool value)
            => obj.SetValue(AllowDragProperty, value);

        #endregion

        /// <summary>
        /// Inherits, so setting it on the window during a drag makes every descendant, including
        /// the dragged element, read true; Dragable_MouseLeftButtonUp relies on this to tell a drag
        /// from a plain click.
        /// </summary>
        public static readonly DependencyProperty IsDraggingProperty =
            DependencyProperty.RegisterAttached("IsDragging", typeof(bool), typeof(DragDropService), new FrameworkPropertyMetadata(default(bool), FrameworkPropertyMetadataOptions.Inherits));

        public static bool GetIsDragging(this DependencyObject obj)
            => (bool)obj.GetValue(IsDraggingProperty);

        public static void SetIsDragging(this DependencyObject obj, bool value)
            => obj.SetValue(IsDraggingProperty, value);

        /// <summary>
        /// Per-element slot for the live adorner; whether it is set tells Dragable_MouseMove if the
        /// drag has already started.
        /// </summary>
        private static readonly DependencyProperty AdornerProperty =
            DependencyProperty.RegisterAttached("Adorner", typeof(DraggedAdorner), typeof(DragDropService), new PropertyMetadata());

        private static DraggedAdorner? GetAdorner(this DependencyObject d)
            => (DraggedAdorner?)d.GetValue(AdornerProperty);

        private static void SetAdorner(this FrameworkElement d, DraggedAdorner? adorner)
            => d.SetCurrentValue(AdornerProperty, adorner);

        /// <summary>
        /// Static events, so one handler receives moves and drops from every element that allows
        /// dragging, with that element as sender.
        /// </summary>
        public static event MouseEventHandler? Move;

        public static event MouseButtonEventHandler? Drop;

        /// <summary>
        /// Only FrameworkElements are wired; turning the property off detaches only the press
        /// handler, so a drag already in progress still finishes through its own handlers.
        /// </summary>
        private static void OnAllowDragChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element)
            {
                if ((bool)e.NewValue)
                {
                    element.MouseLeftButtonDown += Dragable_MouseLeftButtonDown;
                }
                else
                {
                    element.MouseLeftButtonDown -= Dragable_MouseLeftButtonDown;
                }
            }
        }

        private static void Dragable_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A first press starts tracking; the second press of a double click raises Drop
            // directly without any drag, and higher click counts are ignored.
            switch (e.ClickCount)
            {
                case 1:
                    if (sender is FrameworkElement element)
                    {
                        // Capture keeps move and release events coming to this element even after
                        // the pointer leaves it; the three handlers stay attached until Cleanup.
                        element.CaptureMouse();
                        element.MouseMove += Dragable_MouseMove;
                        element.LostMouseCapture += Dragable_LostMouseCapture;
                        element.MouseLeftButtonUp += Dragable_MouseLeftButtonUp;
                        break;
                    }
                    else break;
                case 2:
                    OnDrop(sender, e);
                    break;
            }
        }

        private static void Dragable_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                Point p = e.GetPosition(element);
                DraggedAdorner? adorner = GetAdorner(element);
                // Only the first move after a press creates the adorner; later moves reuse the one
                // stored on the element.
                if (adorner is null)
                {
                    // 转换为屏幕像素单位偏移量
                    Matrix transform = default;
                    // Scaling the default identity matrix gives a pure negative scale that maps
                    // the grab point onto the thumbnail. Example: a 458 by 272 element grabbed at
                    // (100, 40) gives factors -0.5 and -0.5 and an offset of (-50, -20), so the
                    // pointer sits at the same relative spot of the 229 by 136 thumbnail box.
                    transform.Scale(
                        -(ActualWidth + 2 * Margin) / element.ActualWidth,
                        -(ActualHeight + 2 * Margin) / element.ActualHeight
                        );
                    adorner = new DraggedAdorner(element, element.CreateThumbnail(), p * transform);

                    Window? window = Window.GetWindow(element);
                    if (window is not null)
                    {
                        // Raising the flag here is what later lets the release raise Drop.
                        window.SetIsDragging(true);

                        AdornerLayer? adornerLayer = window.GetAdornerLayer();
                        if (adornerLayer is not null)
                        {
                            // The adorner is stored only once it has a layer, so Cleanup finds
                            // just adorners it can remove.
                            element.SetAdorner(adorner);
                            adornerLayer.Add(adorner);
                        }
                    }
                }
                // Moves the thumbnail to the pointer in element coordinates; the offset fixed at
                // creation is applied on top.
                adorner.Reposition(p);
                OnMove(sender, e);
            }
        }

        /// <summary>
        /// Capture can be lost without a release, for example when another element takes it;
        /// cleaning up here ends the drag without raising Drop.
        /// </summary>
        private static void Dragable_LostMouseCapture(object sender, MouseEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                element.Cleanup();
            }
        }

        private static void Dragable_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                // A press and release with no move never set IsDragging, so a plain click raises
                // no Drop.
                if (GetIsDragging(element))
                {
                    OnDrop(sender, e);
                }
                // Releasing capture raises LostMouseCapture, whose handler runs Cleanup as well;
                // the repeat does no harm since unhooking absent handlers and a cleared adorner
                // slot do nothing.
                element.ReleaseMouseCapture();
                element.Cleanup();
            }
        }

        /// <summary>
        /// Null when FindChild finds no AdornerDecorator under the window, in which case no
        /// thumbnail is shown.
        /// </summary>
        private static AdornerLayer? GetAdornerLayer(this Window window)
            => window.FindChild<AdornerDecorator>()?.AdornerLayer;

        /// <summary>
        /// Builds a fixed-size bordered card whose inner rectangle paints the live visual through a
        /// VisualBrush; Uniform stretch keeps the element's aspect ratio inside the 213 by 120 box.
        /// </summary>
        private static UIElement CreateThumbnail(this WM.Visual visual)
        {
            WM.Effects.Effect dropShadowEffect = new DropShadowEffect
            {
                Color = WM.Colors.Black,
                Opacity = 0.64,
                ShadowDepth = 0,
                BlurRadius = 8
            };

            Border result = new()
            {
                Width = ActualWidth,
                Height = ActualHeight,
                Margin = new Thickness(Margin),
                Opacity = 0.8,
                SnapsToDevicePixels = true,
                BorderThickness = new Thickness(1d, 1d, 1d, 1d),
                BorderBrush = (SolidColorBrush)new ARGB(0xFF_3C4248),
                Background = (SolidColorBrush)new ARGB(0xFF_666C72),
                Effect = dropShadowEffect,
                Child = new Rectangle
                {
                    Fill = new VisualBrush(visual) { Stretch = Stretch.Uniform }
                },
            };

            return result;
        }

        /// <summary>
        /// Undoes what a press and the first move set up; each step does nothing when repeated.
        /// </summary>
        private static void Cleanup(this FrameworkElement element)
        {
            element.MouseMove -= Dragable_MouseMove;
            element.LostMouseCapture -= Dragable_LostMouseCapture;
            element.MouseLeftButtonUp -= Dragable_MouseLeftButtonUp;

            Window? window = Window.GetWindow(element);
            if (window is not null)
            {
                window.SetIsDragging(false);

                AdornerLayer? adornerLayer = window.GetAdornerLayer();
                if (adornerLayer is not null)
                {
                    DraggedAdorner? adorner = GetAdorner(element);
                    if (adorner is not null)
                    {
                        adornerLayer.Remove(adorner);
                        element.ClearValue(AdornerProperty);
                    }
                }
            }
        }

        private static void OnMove(object? sender, MouseEventArgs e)
        {
            Move?.Invoke(sender, e);
        }

        /// <summary>
        /// Handled is set only when a Drop handler exists, and inside finally so it is still set if
        /// the handler throws, which stops the button event from travelling further.
        /// </summary>
        private static void OnDrop(object? sender, MouseButtonEventArgs e)
        {
            MouseButtonEventHandler? handler = Drop;
            if (handler is not null)
            {
                try
                {
                    handler(sender, e);
                }
                finally
                {
                    e.Handled = true;
                }
            }
        }
    }
}
