// Stand-in for CefSharp's browser contract and script result type: the members the project calls through IWebBrowser, and a settable JavascriptResponse; no browser engine.
namespace CefSharp
{
    /// <summary>What the project calls on a browser through the interface.</summary>
    public interface IWebBrowser
    {
        /// <summary>Reloads the page; <paramref name="ignoreCache"/> asks for a reload past the cache.</summary>
        void Reload(bool ignoreCache);

        /// <summary>Opens the developer tools.</summary>
        void ShowDevTools();
    }

    /// <summary>Outcome of a script evaluation, and the shape the project returns to pages.</summary>
    public class JavascriptResponse
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public object Result { get; set; }
    }
}
