using System.ComponentModel;
using CefSharp.Wpf;

namespace CefSharp
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ChromiumWebBrowserExtensions
    {
        /// <summary>
        /// Binds the object for the page's script under the name, replacing what was bound there
        /// before (the browser keeps its bindings when a view applies its template again).
        /// </summary>
        public static void ReregisterAsyncJsObject(this ChromiumWebBrowser browser, string name, object objectToBind, bool isAsync = true)
        {
            if (browser.JavascriptObjectRepository.IsBound(name))
            {
                browser.JavascriptObjectRepository.UnRegister(name);
            }
            browser.RegisterAsyncJsObject(name, objectToBind, isAsync);
        }
    }
}
