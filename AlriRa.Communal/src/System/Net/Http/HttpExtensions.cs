using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace System.Net.Http
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class HttpExtensions
    {
        /// <summary>
        /// The object as a UTF-8 JSON body.
        /// </summary>
        public static StringContent ToStringContent(this object obj)
        {
            return new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// The encoding the Content-Type header names, or null when it names none or an unknown one.
        /// </summary>
        public static Encoding GetEncoding(this HttpContent content)
        {
            string charSet = content?.Headers.ContentType?.CharSet?.Trim('"');
            if (string.IsNullOrEmpty(charSet))
            {
                return null;
            }
            try
            {
                return Encoding.GetEncoding(charSet);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the (buffered) body and deserialises it; throws when it is not JSON of T.
        /// </summary>
        public static T ReadAs<T>(this HttpResponseMessage response)
        {
            return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
        }

        /// <summary>
        /// GETs the address and reads the whole body into T through Newtonsoft.Json.
        /// </summary>
        public static Task<T> GetAsync<T>(this HttpClient client, string requestUri)
        {
            return client.SendAsync<T>(new HttpRequestMessage(HttpMethod.Get, requestUri), HttpCompletionOption.ResponseContentRead, CancellationToken.None, null);
        }

        /// <summary>
        /// Sends the request and turns the body into T with the callback, or with Newtonsoft.Json
        /// when it is null. The body is read whatever the status code, since the server answers its
        /// errors in the same JSON shape; a failed status with no readable body throws.
        /// </summary>
        public static async Task<T> SendAsync<T>(this HttpClient client, HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken, Func<string, T> deserializeCallback)
        {
            using HttpResponseMessage response = await client.SendAsync(request, completionOption, cancellationToken).ConfigureAwait(false);
            string body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            T result = deserializeCallback is null ? JsonConvert.DeserializeObject<T>(body) : deserializeCallback(body);
            if (result is null && !response.IsSuccessStatusCode)
            {
                response.EnsureSuccessStatusCode();
            }
            return result;
        }
    }
}

namespace System.Net.Http.Abstracts
{
}
