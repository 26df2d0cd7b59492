/*
 * An HttpRequestMessage whose body is set in the constructor, so the method, URI and content can
 * be given in one expression.
 */
using System.Net.Http;

namespace System.Net.Http
{
    public sealed class ContentedHttpRequestMessage : HttpRequestMessage
    {
        public ContentedHttpRequestMessage(HttpMethod method, string requestUri, HttpContent content) : base(method, requestUri)
        {
            Content = content;
        }

        public ContentedHttpRequestMessage(HttpMethod method, Uri requestUri, HttpContent content) : base(method, requestUri)
        {
            Content = content;
        }
    }
}
