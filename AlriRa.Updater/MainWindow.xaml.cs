/*
 * Runs the updater's only window as a single static instance that shows a logo, a status message
 * and a progress value. Message and Progress are read-only dependency properties, so outside code
 * changes them only through SetMessage and SetProgress. Those two methods queue the actual
 * SetValue onto App.UIScheduler, which lets worker code report status from any thread. Shown makes
 * the window visible, and the window refuses to close.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace AlriRa.Updater
{
    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// Builds a new frame on every read, choosing the Teacher image when App.Incremental is "1"
        /// and the Student image for any other value, including null.
        /// </summary>
        public static BitmapFrame? Logo => BitmapFrame.Create(new Uri($"pack://application:,,,/Resources/Images/Logo.{(App.Incremental == "1" ? "Teacher" : "Student")}.png", UriKind.Absolute));

        public string? Message
        {
            get => (string?)GetValue(MessageProperty);
            private set => SetValue(MessagePropertyKey, value);
        }

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            private set => SetValue(ProgressPropertyKey, value);
        }

        /// <summary>
        /// Registered read-only, so bindings can read Message but setting it needs this private
        /// key.
        /// </summary>
        private static readonly DependencyPropertyKey MessagePropertyKey
            = DependencyProperty.RegisterReadOnly(nameof(Message), typeof(string), typeof(MainWindow), new PropertyMetadata(default));
        public static readonly DependencyProperty MessageProperty = MessagePropertyKey.DependencyProperty;

        /// <summary>
        /// The default is written as 0d because WPF rejects a default value whose runtime type
        /// differs from the registered double type.
        /// </summary>
        private static readonly DependencyPropertyKey ProgressPropertyKey
            = DependencyProperty.RegisterReadOnly(nameof(Progress), typeof(double), typeof(MainWindow), new PropertyMetadata(0d));
        public static readonly DependencyProperty ProgressProperty = ProgressPropertyKey.DependencyProperty;

        /// <summary>
        /// Created during static initialization of the class, so every static helper below acts on
        /// this one window.
        /// </summary>
        private static readonly MainWindow mainWindow = new MainWindow();

        private MainWindow()
        {
            InitializeComponent();
            // Binding to itself lets the XAML bind directly to Logo, Message and Progress.
            DataContext = this;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Every close request is cancelled, so user actions cannot close the window.
            e.Cancel = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // DragMove throws when the left button is no longer down by the time it runs, and that
            // exception is swallowed so a click never crashes the window.
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed) DragMove();
            }
            catch (Exception) { }
            finally { base.OnMouseLeftButtonDown(e); }
        }

        internal static void Shown()
        {
            mainWindow.Show();
            mainWindow.Activate();
        }

        internal static void SetMessage(string message)
        {
            // Queues the update on the UI scheduler instead of setting it here, so callers on
            // worker threads do not touch the window directly; the returned task is discarded.
            _ = System.Threading.Tasks.Task.Factory.StartNew(setMessage, message, System.Threading.CancellationToken.None, System.Threading.Tasks.TaskCreationOptions.None, App.UIScheduler);
        }

        internal static void SetProgress(double progress)
        {
            _ = System.Threading.Tasks.Task.Factory.StartNew(setProgress, progress, System.Threading.CancellationToken.None, System.Threading.Tasks.TaskCreationOptions.None, App.UIScheduler);
        }

        /// <summary>
        /// Caching the method groups as delegates avoids creating a new delegate on each SetMessage
        /// or SetProgress call.
        /// </summary>
        private static readonly Action<object> setMessage = SetMessageCore;
        private static readonly Action<object> setProgress = SetProgressCore;

        private static void SetMessageCore(object message)
        {
            mainWindow.SetValue(MessagePropertyKey, message);
        }

        private static void SetProgressCore(object progress)
        {
            // The argument arrives as a boxed double from SetProgress, which matches the
            // property's registered type.
            mainWindow.SetValue(ProgressPropertyKey, progress);
        }
    }
}
