/*
 * Adds attached behaviors to UIElements: tracking whether mouse, stylus or touch is over an
 * element, swallowing manipulation events, keeping touch panning on, and shifting an element onto
 * whole device pixels. Each public property's change callback subscribes handlers or sets values
 * or bindings on the element. The private Core and PanningMode properties hold bindings whose
 * callbacks keep the public state in step. MultiDevicesSupport feeds AreAnyDeviceOverCore through
 * the shared converter, and that property's callback in turn sets the read-only AreAnyDeviceOver.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace AlriRa.Windows
{
    public static class UIElementService
    {
        /// <summary>
        /// Returns a new bool array on every call, so each update differs by reference from the
        /// last and the Core property's callback runs.
        /// </summary>
        private sealed class MultiDevicesOverConverter : IMultiValueConverter
        {
            object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return values.Cast<bool>().ToArray();
            }
            object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            private MultiDevicesOverConverter() { }

            public static MultiDevicesOverConverter Default { get; } = new MultiDevicesOverConverter();
        }

        #region AttachedProperty AreAnyDeviceOverProperty

        public static bool GetAreAnyDeviceOver(this UIElement element) => (bool)element.GetValue(AreAnyDeviceOverProperty);
        private static void SetAreAnyDeviceOver(this UIElement element, bool value) => element.SetValue(AreAnyDeviceOverPropertyKey, value);

        private static readonly DependencyProperty AreAnyDeviceOverCoreProperty = DependencyProperty.RegisterAttached("AreAnyDeviceOverCore", typeof(bool[]), typeof(UIElementService), new PropertyMetadata(null, (d, e) =>
        {
            // Compares the arrays slot by slot: a flag turning on sets AreAnyDeviceOver to true,
            // and a flag turning off clears it only when no flag is still on. For example, old
            // [false,false,true] and new [false,false,false] change only the mouse slot, and with
            // no true left the property goes back to its default false. Nothing happens on the
            // first update, while the old value is still null.
            if (e.OldValue is bool[] old && e.NewValue is bool[] @new)
                for (int i = 0; i < old.Length; i++)
                    if (old[i] != @new[i])
                        if (@new[i])
                            d.SetValue(AreAnyDeviceOverPropertyKey, true);
                        else if (!@new.Contains(true))
                            d.ClearValue(AreAnyDeviceOverPropertyKey);
        }));

        /// <summary>
        /// It is registered read-only, so only code holding this key can set or clear it; the
        /// public property exposes it for reading and binding.
        /// </summary>
        private static readonly DependencyPropertyKey AreAnyDeviceOverPropertyKey = DependencyProperty.RegisterAttachedReadOnly("AreAnyDeviceOver", typeof(bool), typeof(UIElementService), new PropertyMetadata(false));
        public static readonly DependencyProperty AreAnyDeviceOverProperty = AreAnyDeviceOverPropertyKey.DependencyProperty;

        #endregion

        #region AttachedProperty InterceptManipulationProperty

        public static bool GetInterceptManipulation(this UIElement element) => (bool)element.GetValue(InterceptManipulationProperty);
        public static void SetInterceptManipulation(this UIElement element, bool value) => element.SetValue(InterceptManipulationProperty, value);

        /// <summary>
        /// Setting true enables manipulation and subscribes handlers that cancel and handle each
        /// manipulation event, and setting false unsubscribes them. The callback runs only on an
        /// actual change, so setting true again does not add the handlers twice.
        /// </summary>
        public static readonly DependencyProperty InterceptManipulationProperty = DependencyProperty.RegisterAttached("InterceptManipulation", typeof(bool), typeof(UIElementService),
            new PropertyMetadata(false, (d, e) =>
            {
                var element = (UIElement)d;
                if ((bool)e.NewValue)
                {
                    // SetCurrentValue changes IsManipulationEnabled without changing its value
                    // source, so an existing binding on it stays in place.
                    element.SetCurrentValue(UIElement.IsManipulationEnabledProperty, e.NewValue);
                    element.ManipulationStarting += UIElement_ManipulationStarting;
                    element.ManipulationStarted += UIElement_ManipulationStarted;
                    element.ManipulationDelta += UIElement_ManipulationDelta;
                    element.ManipulationInertiaStarting += UIElement_ManipulationInertiaStarting;
                    element.ManipulationCompleted += UIElement_ManipulationCompleted;
                    element.ManipulationBoundaryFeedback += UIElement_ManipulationBoundaryFeedback;
                }
                else
                {
                    UnsubscribeManipulationEvents(element);
                }
            }));

        #endregion

        #region AttachedProperty IsEnabledTouchScrollProperty

        public static bool GetIsEnabledTouchScroll(this UIElement element) => (bool)element.GetValue(IsEnabledTouchScrollProperty);
        public static void SetIsEnabledTouchScroll(this UIElement element, bool value) => element.SetValue(IsEnabledTouchScrollProperty, value);

        /// <summary>
        /// Setting true forces the element's ScrollViewer.PanningMode to Both and watches it
        /// through a private binding so that later changes are reverted; setting false clears the
        /// local panning mode and removes the boundary feedback handler.
        /// </summary>
        public static readonly DependencyProperty IsEnabledTouchScrollProperty = DependencyProperty.RegisterAttached("IsEnabledTouchScroll", typeof(bool), typeof(UIElementService),
            new PropertyMetadata(false, (d, e) =>
            {
                var element = (UIElement)d;
                if ((bool)e.NewValue)
                {
                    d.SetCurrentValue(ScrollViewer.PanningModeProperty, PanningMode.Both);
                    // Binds the private PanningMode property to the element's own
                    // ScrollViewer.PanningMode, so its callback sees each change.
                    BindingOperations.SetBinding(d, PanningModeProperty, new Binding() { Path = new PropertyPath(ScrollViewer.PanningModeProperty), Mode = BindingMode.OneWay, Source = d });
                    // Marking boundary feedback handled stops it from being treated as unhandled
                    // further up the tree once panning reaches the edge of the content.
                    element.ManipulationBoundaryFeedback += UIElement_ManipulationBoundaryFeedback;
                }
                else
                {
                    d.ClearValue(ScrollViewer.PanningModeProperty);
                    // InterceptManipulation shares this handler, and -= removes only one
                    // subscription, so if both properties added it, one subscription is left.
                    element.ManipulationBoundaryFeedback -= UIElement_ManipulationBoundaryFeedback;
                }
            }));

        /// <summary>
        /// Reverts any change of PanningMode away from Both while IsEnabledTouchScroll is on; for
        /// example, a style that sets VerticalOnly fires this callback, which sets Both again.
        /// </summary>
        private static readonly DependencyProperty PanningModeProperty = DependencyProperty.RegisterAttached("PanningMode", typeof(PanningMode), typeof(UIElementService), new PropertyMetadata(default(PanningMode), (d, e) =>
        {
            if (d is UIElement element && element.GetIsEnabledTouchScroll() && (PanningMode)e.NewValue != PanningMode.Both)
            {
                d.SetCurrentValue(ScrollViewer.PanningModeProperty, PanningMode.Both);
            }
        }));

        #endregion

        #region AttachedProperty MultiDevicesSupportProperty

        public static bool GetMultiDevicesSupport(this UIElement element) => (bool)element.GetValue(MultiDevicesSupportProperty);
        public static void SetMultiDevicesSupport(this UIElement element, bool value) => element.SetValue(MultiDevicesSupportProperty, value);

        /// <summary>
        /// Setting true binds AreAnyDeviceOverCore to the touch, stylus and mouse over states, in
        /// that order, through the shared converter; setting false removes that binding.
        /// </summary>
        public static readonly DependencyProperty MultiDevicesSupportProperty = DependencyProperty.RegisterAttached("MultiDevicesSupport", typeof(bool), typeof(UIElementService),
            new PropertyMetadata(false, (d, e) =>
            {
                if ((bool)e.NewValue)
                {
                    BindingOperations.SetBinding(d, AreAnyDeviceOverCoreProperty, new MultiBinding
                    {
                        Converter = MultiDevicesOverConverter.Default,
                        Bindings =
                        {
                            new Binding { Path = new PropertyPath(UIElement.AreAnyTouchesOverProperty), Mode = BindingMode.OneWay, Source = d },
                            new Binding { Path = new PropertyPath(UIElement.IsStylusOverProperty), Mode = BindingMode.OneWay, Source = d },
                            new Binding { Path = new PropertyPath(UIElement.IsMouseOverProperty), Mode = BindingMode.OneWay, Source = d },
                        }
                    });
                }
                else
                {
                    BindingOperations.ClearBinding(d, AreAnyDeviceOverCoreProperty);
                }
            }));

        #endregion

        #region AttachedProperty SnapsToDevicePixelsProperty

        public static bool GetSnapsToDevicePixels(this DependencyObject obj) => (bool)obj.GetValue(SnapsToDevicePixelsProperty);
        public static void SetSnapsToDevicePixels(this DependencyObject obj, bool value) => obj.SetValue(SnapsToDevicePixelsProperty, value);

        /// <summary>
        /// When set to true, the element's RenderTransform is held at a TranslateTransform that
        /// moves its origin onto the nearest device pixel; when set to false, the held value is
        /// released through ClearHoldValue.
        /// </summary>
        public static readonly DependencyProperty SnapsToDevicePixelsProperty =
            DependencyProperty.RegisterAttached("SnapsToDevicePixels", typeof(bool), typeof(UIElementService), new PropertyMetadata(false,
                OnSnapsToDevicePixelsChanged));

        private static void OnSnapsToDevicePixelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement element)
                if ((bool)e.NewValue)
                {
                    // The offset is computed only once, at the change, and is not recomputed if
                    // the element later moves; it is zero when the element has no
                    // PresentationSource.
                    Point offset = GetPixelOffset(element);
                    element.SetHoldValue(UIElement.RenderTransformProperty, new TranslateTransform(offset.X, offset.Y).Frozen());
                }
                else
                {
                    element.ClearHoldValue(UIElement.RenderTransformProperty);
                }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Each manipulation handler cancels the manipulation and marks the event handled, so
        /// ancestors do not receive it as unhandled.
        /// </summary>
        private static void UIElement_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.Cancel();
            e.Handled = true;
        }

        private static void UIElement_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            e.Cancel();
            e.Handled = true;
        }

        private static void UIElement_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            e.Cancel();
            e.Handled = true;
        }

        private static void UIElement_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            e.Cancel();
            e.Handled = true;
        }

        private static void UIElement_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            e.Cancel();
            e.Handled = true;
        }

        private static void UIElement_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }

        private static void FrameworkElement_Unloaded(object sender, RoutedEventArgs e)
        {
            UnsubscribeManipulationEvents((UIElement)sender);
        }

        /// <summary>
        /// Removing a handler that was never added does nothing, so this works whether or not the
        /// element was subscribed.
        /// </summary>
        private static void UnsubscribeManipulationEvents(UIElement element)
        {
            element.ManipulationStarting -= UIElement_ManipulationStarting;
            element.ManipulationStarted -= UIElement_ManipulationStarted;
            element.ManipulationDelta -= UIElement_ManipulationDelta;
            element.ManipulationInertiaStarting -= UIElement_ManipulationInertiaStarting;
            element.ManipulationCompleted -= UIElement_ManipulationCompleted;
            element.ManipulationBoundaryFeedback -= UIElement_ManipulationBoundaryFeedback;
            if (element is FrameworkElement frameworkElement)
                frameworkElement.Unloaded -= FrameworkElement_Unloaded;
        }

        #endregion

        #region Private

        /// <summary>
        /// Maps the element's origin to the root, applies the root's own transform and offset,
        /// converts to device pixels, rounds, and maps the result back into element coordinates;
        /// the returned point is the shift needed. At 150% scale with an identity root transform,
        /// an origin at x=10.3 becomes 15.45 device pixels, rounds to 15, maps back to 10.0 and
        /// yields x=-0.3.
        /// </summary>
        private static Point GetPixelOffset(Visual visual)
        {
            Point offset = new Point();
            if (PresentationSource.FromVisual(visual) is PresentationSource presentationSource)
            {
                Visual rootVisual = presentationSource.RootVisual;
                offset = visual.TransformToAncestor(rootVisual).Transform(offset);
                offset = ApplyVisualTransform(rootVisual, offset, false);
                offset = presentationSource.CompositionTarget.TransformToDevice.Transform(offset);
                offset.X = Math.Round(offset.X);
                offset.Y = Math.Round(offset.Y);
                offset = presentationSource.CompositionTarget.TransformFromDevice.Transform(offset);
                offset = ApplyVisualTransform(rootVisual, offset, true);
                offset = rootVisual.TransformToDescendant(visual).Transform(offset);
            }
            return offset;
        }

        /// <summary>
        /// Combines the visual's transform and then its offset into one matrix, inverted for the
        /// way back; a null visual returns the point unchanged, and Invert throws if the matrix
        /// cannot be inverted.
        /// </summary>
        private static Point ApplyVisualTransform(Visual visual, Point point, bool inverse)
        {
            if (visual is not null)
            {
                Matrix matrix = Matrix.Identity;
                Transform transform = VisualTreeHelper.GetTransform(visual);
                if (transform is not null)
                    matrix = Matrix.Multiply(matrix, transform.Value);
                Vector offset = VisualTreeHelper.GetOffset(visual);
                matrix.Translate(offset.X, offset.Y);
                if (inverse)
                    matrix.Invert();
                point = matrix.Transform(point);
            }
            return point;
        }

        #endregion
    }
}
