using System;
using System.Net.Http;
using System.Threading.Tasks;
using AlriRa.Net.Gateways;

namespace AlriRa.Net.Http
{
    /// <summary>
    /// An instance face of <see cref="GatewayFactory"/> for the clients that keep the gateway in a
    /// field: the same bearer authorization, retries, timeout and results.
    /// </summary>
    public sealed class GatewayClient
    {
        public Task<RequestResult<T>> GetAsync<T>(string requestUri) => GatewayFactory.GetAsync<T>(requestUri);

        public Task<RequestResult> PostAsync(string requestUri, object obj) => GatewayFactory.PostAsync(requestUri, obj);

        public Task<RequestResult<T>> PostAsync<T>(string requestUri, object obj) => GatewayFactory.PostAsync<T>(requestUri, obj);

        public Task<RequestResult<T>> PostAsync<T>(string requestUri, HttpContent content) => GatewayFactory.PostAsync<T>(requestUri, content);

        /// <summary>
        /// Hands the answer text to the callback; unlike the forms above it throws on failure.
        /// </summary>
        public Task<T> PostAsync<T>(string requestUri, HttpContent content, Func<string, T> deserializeCallback)
            => GatewayFactory.SendAsync(new ContentedHttpRequestMessage(HttpMethod.Post, requestUri, content), deserializeCallback);
    }
}
