// Stand-in for CefSharp's custom scheme types: what a loader needs to register a scheme and answer its requests with a stream; no browser engine, so no request is ever made.
using System.IO;

namespace CefSharp
{
    /// <summary>A scheme registered through <see cref="CefSettings.RegisterScheme(CefCustomScheme)"/>.</summary>
    public class CefCustomScheme
    {
        public string SchemeName { get; set; }

        public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }
    }

    /// <summary>Answers the requests of a registered scheme.</summary>
    public interface ISchemeHandlerFactory
    {
        IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request);
    }

    /// <summary>The browser a request comes from.</summary>
    public interface IBrowser
    {
    }

    /// <summary>The frame a request comes from.</summary>
    public interface IFrame
    {
    }

    /// <summary>A request of a registered scheme.</summary>
    public interface IRequest
    {
        string Url { get; }
    }

    /// <summary>The answer to a request.</summary>
    public interface IResourceHandler
    {
    }

    /// <summary>An answer read from a stream.</summary>
    public class ResourceHandler : IResourceHandler
    {
        /// <summary>Would answer with <paramref name="stream"/> as <paramref name="mimeType"/>; with no engine nothing reads it.</summary>
        public static ResourceHandler FromStream(Stream stream, string mimeType)
        {
            return new ResourceHandler();
        }
    }
}
