/*
 * Hosts a Chromium browser for the live player and links it to LiveWindowViewModel. Once the
 * template is applied, it registers a JavaScript handler that passes player errors to the view
 * model. It also gives the view model a callback that runs scripts in the page. Script calls are
 * moved to the UI scheduler when made off the UI thread. Showing the control runs window.reload()
 * in the page and hiding it runs window.destroy(). F12 on the hosting window opens the browser's
 * developer tools.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CefSharp;
using CefSharp.Wpf;

using AlriRa.Logger;
using AlriRa.Student.ViewModels.Lessoning;
using AlriRa.Windows.Input;

namespace AlriRa.Student.Views.Lessoning
{
    /// <summary>
    /// LivePlayerView.xaml 的交互逻辑
    /// </summary>
    public sealed partial class LivePlayerView : UserControl
    {
        #region Properties

        private ChromiumWebBrowser chromium;

        public ICommand DevTools => new RelayCommand(OnDevTools);

        #endregion

        #region Methods

        /// <summary>
        /// Overriding the Visibility metadata for this type routes every Visibility change of a
        /// LivePlayerView to the static OnVisibilityChanged.
        /// </summary>
        static LivePlayerView()
        {
            VisibilityProperty.OverrideMetadata(typeof(LivePlayerView), new PropertyMetadata(OnVisibilityChanged));
        }

        public LivePlayerView()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            Window.GetWindow(this).InputBindings.Add(new KeyBinding(DevTools, new KeyGesture(Key.F12)));
            var part_Chromium = this.GetTemplateChild("PART_Chromium");
            chromium = part_Chromium as ChromiumWebBrowser;
            // Registration happens only when the template part is a ChromiumWebBrowser and
            // DataContext is already a LiveWindowViewModel when the template is applied.
            if (chromium is not null && DataContext is LiveWindowViewModel vm)
            {
                // Page scripts reach the handler under the name boundObject.
                chromium.ReregisterAsyncJsObject("boundObject", new JavaScriptHandler(vm), true);
                vm.RegisterExecuteScript(ExecuteScriptAsyncWhenPageLoaded);
            }
            base.OnApplyTemplate();
        }
        private void ExecuteScriptAsyncWhenPageLoaded(string script)
        {
            // Off the UI thread, the method queues itself on App.UIScheduler with the script as
            // task state and discards the returned task, so the browser is called only from the
            // dispatcher thread.
            if (this.Dispatcher.CheckAccess())
            {
                chromium?.ExecuteScriptAsyncWhenPageLoaded(script, true);
            }
            else
            {
                _ = Task.Factory.StartNew(ExecuteScriptAsyncWhenPageLoaded, script, App.UIScheduler);
            }
        }
        private void OnVisibilityChanged(Visibility visibility)
        {
            ExecuteScriptAsyncWhenPageLoaded(visibility == Visibility.Visible ? "window.reload();" : "window.destroy();");
        }
        private void OnDevTools()
        {
            try
            {
                chromium.ShowDevTools();
            }
            catch (Exception ex)
            {
                Log<Default>.Info("打开 Chromium 开发人员工具时产生异常：", ex);
            }
        }

        private static void OnVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LivePlayerView)d).OnVisibilityChanged((Visibility)e.NewValue);
        }

        private sealed class JavaScriptHandler
        {
            private LiveWindowViewModel viewModel;

            public JavaScriptHandler(LiveWindowViewModel viewModel)
            {
                this.viewModel = viewModel;
            }

            /// <summary>
            /// Called from page JavaScript; hands the error detail straight to the view model.
            /// </summary>
            public void onError(object detail)
            {
                this.viewModel.OnPlayerError(detail);
            }

            public void onPlaying(long ts)
            {
            }
        }

        #endregion
    }
}
