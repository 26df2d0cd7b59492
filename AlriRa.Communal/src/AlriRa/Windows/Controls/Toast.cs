/*
 * Shows a borderless, topmost window with text that clicks pass through and that closes itself
 * after a delay in milliseconds. The static Show creates the window on the application
 * dispatcher's thread, queuing the call there when it comes from another thread. Once the native
 * handle exists, the source-initialized handler changes the extended style and starts the timer.
 */
#nullable enable
using System.Windows;

namespace AlriRa.Windows.Controls
{
    public sealed class Toast : System.Windows.Window
    {
        // text dependency property
        private static readonly System.Windows.DependencyPropertyKey TextPropertyKey =
            System.Windows.DependencyProperty.RegisterReadOnly("Text", typeof(string), typeof(Toast), null, null);
        /// <summary>
        /// Read-only to outsiders; only the constructor sets it through the private key.
        /// </summary>
        public static readonly System.Windows.DependencyProperty TextProperty = TextPropertyKey.DependencyProperty;
        public string Text
        {
            get => (string)GetValue(TextProperty);
            private set => SetValue(TextPropertyKey, value);
        }
        public int Duration
        {
            get;
        }
        static Toast()
        {
            // 差异化设计样式
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Toast), new FrameworkPropertyMetadata(typeof(Toast)));
        }
        public Toast(string text, int duration)
        {
            Text = text;
            Duration = duration;
            Topmost = true;
            // Showing does not activate the window, so focus stays where it was.
            ShowActivated = false;
            ShowInTaskbar = false;
            AllowsTransparency = true;
            ResizeMode = ResizeMode.NoResize;
            WindowStyle = WindowStyle.None;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The native handle is needed by the handler and exists only once this event fires.
            SourceInitialized += Toast_SourceInitialized;
        }
        private async void Toast_SourceInitialized(object? sender, System.EventArgs e)
        {
            SourceInitialized -= Toast_SourceInitialized;
            var intptr = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            var exstyle = PInvoke.User32.GetWindowLong(intptr, PInvoke.User32.WindowLongIndexFlags.GWL_EXSTYLE);
            // Adds WS_EX_TRANSPARENT to the existing extended style so clicks fall through to
            // whatever is underneath.
            PInvoke.User32.SetWindowLongPtr(intptr, PInvoke.User32.WindowLongIndexFlags.GWL_EXSTYLE, (nint)(exstyle | (int)PInvoke.User32.WindowStylesEx.WS_EX_TRANSPARENT));
            // Resumes on the UI thread so Close runs on the window's own thread; with the default
            // of 2048 the toast stays about two seconds.
            await System.Threading.Tasks.Task.Delay(Duration).ConfigureAwait(true);
            Close();
        }
        /// <summary>
        /// Shows the text for the default duration; the level is the kind of notice (a warning,
        /// an error, …) as the caller's enumeration names it.
        /// </summary>
        public static void Show<TLevel>(string text, TLevel level) where TLevel : struct, System.Enum
        {
            Show(text);
        }
        public static void Show(string text, int duration = 2048)
        {
            var dispatcher = System.Windows.Application.Current.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                new Toast(text, duration).Show();
            }
            else
            {
                // Queues the same call on the dispatcher and returns at once, before the toast
                // appears.
                dispatcher.BeginInvoke(new System.Action<string, int>(Show), text, duration);
            }
        }
    }
}
