// Stand-in for MaterialDesignThemes.Wpf: Snackbar as a plain ContentControl that shows the messages of its MessageQueue for their duration; no Material Design styling or animation.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>A bar that shows one queued message at a time and is collapsed in between.</summary>
    public class Snackbar : ContentControl
    {
        public static readonly DependencyProperty MessageQueueProperty =
            DependencyProperty.Register(nameof(MessageQueue), typeof(SnackbarMessageQueue), typeof(Snackbar), new PropertyMetadata(null, OnMessageQueueChanged));

        static Snackbar()
        {
            // Its own style key, so the theme style of ContentControl does not replace the template below.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Snackbar), new FrameworkPropertyMetadata(typeof(Snackbar)));
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetBinding(Border.BackgroundProperty, new Binding(nameof(Background)) { RelativeSource = RelativeSource.TemplatedParent });
            border.SetBinding(Border.PaddingProperty, new Binding(nameof(Padding)) { RelativeSource = RelativeSource.TemplatedParent });
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(2));
            border.AppendChild(presenter);
            TemplateProperty.OverrideMetadata(typeof(Snackbar), new FrameworkPropertyMetadata(new ControlTemplate(typeof(Snackbar)) { VisualTree = border }));
        }

        public Snackbar()
        {
            // Current values only, so anything set in XAML wins. A snackbar declared without a queue
            // still gets one, so code that enqueues through MessageQueue finds it.
            SetCurrentValue(MessageQueueProperty, new SnackbarMessageQueue());
            SetCurrentValue(VisibilityProperty, Visibility.Collapsed);
            SetCurrentValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            SetCurrentValue(VerticalAlignmentProperty, VerticalAlignment.Bottom);
            SetCurrentValue(BackgroundProperty, new SolidColorBrush(Color.FromRgb(0x32, 0x32, 0x32)));
            SetCurrentValue(ForegroundProperty, Brushes.White);
            SetCurrentValue(PaddingProperty, new Thickness(16, 10, 16, 10));
            SetCurrentValue(MarginProperty, new Thickness(8));
        }

        public SnackbarMessageQueue MessageQueue
        {
            get => (SnackbarMessageQueue)GetValue(MessageQueueProperty);
            set => SetValue(MessageQueueProperty, value);
        }

        private static void OnMessageQueueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var snackbar = (Snackbar)d;
            (e.OldValue as SnackbarMessageQueue)?.Detach(snackbar);
            (e.NewValue as SnackbarMessageQueue)?.Attach(snackbar);
        }

        /// <summary>Shows one message for <paramref name="duration"/>, then hides and calls <paramref name="done"/>.</summary>
        internal void Show(object content, object actionContent, Action<object> actionHandler, object actionArgument, TimeSpan duration, Action done)
        {
            DispatcherTimer timer = new() { Interval = duration };
            void Finish()
            {
                if (!timer.IsEnabled)
                {
                    return;
                }
                timer.Stop();
                Content = null;
                Visibility = Visibility.Collapsed;
                done();
            }

            if (actionContent is null)
            {
                Content = content;
            }
            else
            {
                var action = new Button { Content = actionContent, Margin = new Thickness(16, 0, 0, 0) };
                action.Click += (_, _) =>
                {
                    actionHandler?.Invoke(actionArgument);
                    Finish();
                };
                var panel = new DockPanel();
                DockPanel.SetDock(action, Dock.Right);
                panel.Children.Add(action);
                panel.Children.Add(new ContentPresenter { Content = content, VerticalAlignment = VerticalAlignment.Center });
                Content = panel;
            }
            Visibility = Visibility.Visible;
            timer.Tick += (_, _) => Finish();
            timer.Start();
        }
    }
}
