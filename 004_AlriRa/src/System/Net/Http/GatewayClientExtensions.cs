using System.ComponentModel;
using System.Threading.Tasks;
using AlriRa.Net.Gateways;
using AlriRa.Net.Http;

namespace System.Net.Http
{
    /// <summary>
    /// The <see cref="GatewayClient"/> forms that read the answer themselves.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class GatewayClientExtensions
    {
        /// <summary>
        /// Posts <paramref name="content"/> and hands the answer text to
        /// <paramref name="deserializeCallback"/>; like GatewayFactory.SendAsync with a callback,
        /// it throws on failure.
        /// </summary>
        public static Task<T> PostAsync<T>(this GatewayClient client, string requestUri, HttpContent content, Func<string, T> deserializeCallback)
        {
            return GatewayFactory.SendAsync(new ContentedHttpRequestMessage(HttpMethod.Post, requestUri, content), deserializeCallback);
        }
    }
}
