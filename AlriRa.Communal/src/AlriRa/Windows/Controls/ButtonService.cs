/*
 * Uses a Delay attached property to make a button ignore mouse hits for that many milliseconds
 * after each click. A positive Delay creates a DispatcherTimer for that button, stores it in the
 * private Timer attached property, and hooks Click and MouseDoubleClick. A click starts the timer
 * and turns hit testing off. The timer's tick stops the timer and restores hit testing. A Delay of
 * zero or less unhooks the handlers, then stops and clears the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace AlriRa.Windows.Controls
{
    /// <summary>
    /// 按钮服务类，例如用于设置延时。
    /// </summary>
    public static class ButtonService
    {
        /// <summary>
        /// 标识附加属性 Delay。
        /// </summary>
        public static readonly DependencyProperty DelayProperty
            = DependencyProperty.RegisterAttached(
                name: "Delay",
                propertyType: typeof(double),
                ownerType: typeof(ButtonService),
                defaultMetadata: new PropertyMetadata(0d, OnDelayChanged),
                validateValueCallback: null);

        /// <summary>
        /// 标识私有属性 Timer。
        /// </summary>
        private static readonly DependencyProperty TimerProperty
            = DependencyProperty.RegisterAttached(
                name: "Timer",
                propertyType: typeof(DispatcherTimer),
                ownerType: typeof(ButtonService),
                defaultMetadata: new PropertyMetadata(OnDelayChanged),
                validateValueCallback: null);

        /// <summary>
        /// 获取附加属性的值。
        /// </summary>
        /// <param name="obj">
        /// 要从中获取属性的按钮。
        /// </param>
        /// <returns>
        /// <see langword="double"/>。
        /// </returns>
        public static double GetDelay(this ButtonBase obj)
        {
            // The default of 0d keeps this cast valid on buttons that never set Delay.
            return (double)obj.GetValue(DelayProperty);
        }

        /// <summary>
        /// 设置附加属性的值。
        /// </summary>
        /// <param name="obj">
        /// 要向其设置属性的按钮。
        /// </param>
        /// <param name="value">
        /// 要设置的值。
        /// </param>
        public static void SetDelay(this ButtonBase obj, double value)
        {
            obj.SetValue(DelayProperty, value);
        }

        /// <summary>
        /// 当 Delay 附加属性的值在源中更改时调用。
        /// </summary>
        /// <param name="d">
        /// 事件源。
        /// </param>
        /// <param name="e">
        /// 有关属性值何时更改以及它是如何更改的信息。
        /// </param>
        private static void OnDelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // TimerProperty shares this callback, but its new value is a DispatcherTimer rather
            // than a double, so only Delay changes pass this test.
            if (d is ButtonBase button
                && e.NewValue is double value)
            {
                // Zero and negative delays take the teardown branch.
                if (value > 0)
                {
                    var timer = new DispatcherTimer(
                        priority: DispatcherPriority.Normal,
                        dispatcher: button.Dispatcher);
                    button.SetCurrentValue(TimerProperty, timer);
                    // The button is kept on the timer's Tag because the tick handler receives only
                    // the timer as sender.
                    timer.Tag = button;
                    timer.Tick += DispatcherTimer_Tick;
                    // The Delay value is read as milliseconds, so 500 gives a half-second
                    // interval.
                    timer.Interval = TimeSpan.FromMilliseconds(value);

                    button.Click += Deferrable_Click;
                    button.MouseDoubleClick += Deferrable_Click;
                }
                else
                {
                    button.Click -= Deferrable_Click;
                    button.MouseDoubleClick -= Deferrable_Click;

                    if (button.GetValue(TimerProperty) is DispatcherTimer timer)
                    {
                        timer.Tick -= DispatcherTimer_Tick;
                        timer.Tag = null;
                        timer.Stop();
                    }
                    button.ClearValue(TimerProperty);
                }
            }
        }

        /// <summary>
        /// 按钮单击时发生。
        /// </summary>
        /// <param name="sender">
        /// 事件源。
        /// </param>
        /// <param name="e">
        /// 事件数据。
        /// </param>
        private static void Deferrable_Click(object sender, RoutedEventArgs e)
        {
            if (sender is ButtonBase button && button.GetValue(TimerProperty) is DispatcherTimer timer)
            {
                timer.Start();
                // Hit testing stays off until the tick clears this hold, so further clicks during
                // the interval do not reach the button.
                button.SetHoldValue(UIElement.IsHitTestVisibleProperty, BooleanBoxes.FalseBox);
            }
        }

        /// <summary>
        /// 按钮计时到达时发生。
        /// </summary>
        /// <param name="sender">
        /// 事件源。
        /// </param>
        /// <param name="e">
        /// 事件数据。
        /// </param>
        private static void DispatcherTimer_Tick(object? sender, EventArgs e)
        {
            if (sender is DispatcherTimer timer)
            {
                // Stopping first makes each start produce a single tick.
                timer.Stop();
                if (timer.Tag is ButtonBase button)
                {
                    // ClearHoldValue undoes the SetHoldValue made in Deferrable_Click, so the
                    // button receives mouse input again.
                    button.ClearHoldValue(UIElement.IsHitTestVisibleProperty);
                }
            }
        }
    }
}
