// Stand-in for CefSharp.Wpf: ChromiumWebBrowser as a plain WPF control; no browser engine. It shows its Address as text, keeps registered .NET objects, and reports every script as not run.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using CefSharp.JavascriptBinding;

namespace CefSharp.Wpf
{
    /// <summary>A browser placeholder that lets the views compile, lay out and run their own flow.</summary>
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        /// <summary>The page address. One-way by default, so it binds to read-only source properties.</summary>
        public static readonly DependencyProperty AddressProperty =
            DependencyProperty.Register(nameof(Address), typeof(string), typeof(ChromiumWebBrowser), new FrameworkPropertyMetadata(null));

        private const string NoEngine = "No browser engine is present; scripts are not run.";

        static ChromiumWebBrowser()
        {
            // Its own style key, so no theme style for Control replaces the template below.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ChromiumWebBrowser), new FrameworkPropertyMetadata(typeof(ChromiumWebBrowser)));
            // A template built in code: the address as grey text, so a screenshot shows where the page would be.
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding(nameof(Address))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                StringFormat = "(no browser engine) {0}",
            });
            text.SetValue(TextBlock.ForegroundProperty, Brushes.Gray);
            text.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
            text.SetValue(FrameworkElement.MarginProperty, new Thickness(8));
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetBinding(Border.BackgroundProperty, new Binding(nameof(Background)) { RelativeSource = RelativeSource.TemplatedParent });
            border.AppendChild(text);
            TemplateProperty.OverrideMetadata(typeof(ChromiumWebBrowser), new FrameworkPropertyMetadata(new ControlTemplate(typeof(ChromiumWebBrowser)) { VisualTree = border }));
        }

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        /// <summary>The .NET objects registered for the page.</summary>
        public JavascriptObjectRepository JavascriptObjectRepository { get; } = new();

        /// <summary>Always false: there is no frame that could run script.</summary>
        public bool CanExecuteJavascriptInMainFrame => false;

        public void Reload()
        {
        }

        public void Reload(bool ignoreCache)
        {
        }

        public void ShowDevTools()
        {
        }

        /// <summary>Would call the page function <paramref name="methodName"/> with <paramref name="args"/>; answers Success = false instead.</summary>
        public Task<JavascriptResponse> EvaluateScriptAsync(string methodName, params object[] args)
        {
            return Task.FromResult(new JavascriptResponse { Success = false, Message = NoEngine });
        }

        /// <summary>Would run <paramref name="script"/> once the page has loaded; with no page it is dropped.</summary>
        public void ExecuteScriptAsyncWhenPageLoaded(string script, bool oneTime)
        {
        }

        /// <summary>Binds <paramref name="objectToBind"/> under <paramref name="name"/> for the page.</summary>
        public void RegisterAsyncJsObject(string name, object objectToBind, bool flag = true)
        {
            JavascriptObjectRepository.Register(name, objectToBind, flag);
        }
    }
}
