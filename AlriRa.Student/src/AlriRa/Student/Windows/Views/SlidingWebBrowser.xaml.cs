/*
 * A window that shows a web page and lets the page close itself. InitData stores the address and a
 * view model. The page calls closeWindow on the object registered as JsObj. That call is queued on
 * the UI dispatcher to the view model's own closeWindow when it is a PersonalCenterViewModel or a
 * LoginViewModel, and is ignored for any other view model.
 */
using AlriRa.ComponentModel;
using AlriRa.Student.ViewModels.LoginRegister;
using AlriRa.Student.ViewModels.PersonalCenter;
using PropertyChanged;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlriRa.Student.Windows.Views
{
    /// <summary>
    /// SlidingWebBrowser.xaml 的交互逻辑
    /// </summary>
    public partial class SlidingWebBrowser : Window, INotifyPropertyChanged
    {
        private string address;
        public string Address
        {
            get => address;
            set
            {
                // An identical value, compared ordinally, raises no PropertyChanged, so bindings
                // on Address are not refreshed needlessly.
                if (string.Equals(address, value, StringComparison.Ordinal))
                {
                    return;
                }

                address = value;
                OnPropertyChanged(new(nameof(Address)));
            }
        }
        private ViewModelBase ViewModel;

        public event PropertyChangedEventHandler PropertyChanged;

        public SlidingWebBrowser()
        {
            InitializeComponent();
            this.DataContext = this;
        }
        public void InitData(string address, ViewModelBase viewModel)
        {
            this.Address = address;
            this.ViewModel = viewModel;
        }
        /// <summary>
        /// closeWindow is the method name the page invokes on JsObj, and each call is forwarded to
        /// the delegate.
        /// </summary>
        private sealed class JavaScriptHandler
        {
            private Action<object> executeAsync;

            public JavaScriptHandler(Action<object> executeAsync) => this.executeAsync = executeAsync;

            public void closeWindow(object e) => this.executeAsync(e);
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            this.PropertyChanged?.Invoke(this, eventArgs);
        }

        public void closeWindow(object job)
        {
            if (ViewModel is PersonalCenterViewModel personalViewModel)
            {
                // BeginInvoke queues the call on the window's thread and returns at once, so the
                // page's call does not wait for the view model.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    personalViewModel.closeWindow(job);
                }));
                return;
            }
            if (ViewModel is LoginViewModel loginViewModel)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    loginViewModel.closeWindow(job);
                }));
                return;
            }
        }
        /// <summary>
        /// Exposes closeWindow to the page under the name JsObj.
        /// </summary>
        public override void OnApplyTemplate()
        {
            this.webBrowser.RegisterAsyncJsObject("JsObj",
            new JavaScriptHandler(closeWindow));
        }

        /// <summary>
        /// Clicking the icon closes the window directly, without notifying the view model.
        /// </summary>
        private void PackIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
