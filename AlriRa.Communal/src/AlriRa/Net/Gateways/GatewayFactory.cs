/*
 * Static GET, POST and send helpers route each request through one HTTP pipeline built by
 * dependency injection, so Configure must run once with an authorization provider type before any
 * request is sent. A request passes through a typed client that sets default headers and an 8
 * second timeout, then a retry policy for transient failures, then a primary handler that reports
 * response Authorization headers and 401 responses to the provider. Failures are reported to App
 * Center analytics and crash reporting, with the request body attached as indented JSON when it
 * parses. They are then either mapped to a RequestResult or rethrown, depending on the overload.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Polly;
using Polly.Extensions.Http;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AlriRa.Net.Gateways
{
    public static class GatewayFactory
    {
        /// <summary>
        /// Set once by Configure and read by every SendAsync overload to resolve the client.
        /// </summary>
        private static IServiceProvider serviceProvider;

        /// <summary>
        /// A second call throws, so the provider type and the HTTP pipeline stay fixed for the life
        /// of the process.
        /// </summary>
        public static void Configure<TAuthorizationProvider>() where TAuthorizationProvider : class, IAuthorizationProvider
        {
            if(serviceProvider != null)
            {
                throw new InvalidOperationException("Configured.");
            }
            serviceProvider = BuildServiceProvider<TAuthorizationProvider>();
        }

        /// <summary>
        /// Overloads without a body send an empty POST. Every convenience overload asks for the
        /// full response content before completing.
        /// </summary>
        public static Task<RequestResult> PostAsync(string requestUri)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, requestUri);
            return SendAsync(request, HttpCompletionOption.ResponseContentRead, CancellationToken.None);
        }

        public static Task<RequestResult> PostAsync(string requestUri, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, requestUri);
            return SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken);
        }

        public static Task<RequestResult> PostAsync(string requestUri, string json)
        {
            // A null json string becomes an empty body that still carries the JSON content type.
            var content = new StringContent(json ?? string.Empty, Encoding.UTF8, "application/json");
            var request = new ContentedHttpRequestMessage(HttpMethod.Post, requestUri, content);
            return SendAsync(request, HttpCompletionOption.ResponseContentRead, CancellationToken.None);
        }

        public static Task<RequestResult> PostAsync(string requestUri, string json, CancellationToken cancellationToken)
        {
            var content = new StringContent(json ?? string.Empty, Encoding.UTF8, "application/json");
            var request = new ContentedHttpRequestMessage(HttpMethod.Post, requestUri, content);
            return SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken);
        }

        public static Task<RequestResult> PostAsync(string requestUri, object obj)
        {
            // A null object passes null content instead of being serialized.
            var request = new ContentedHttpRequestMessage(HttpMethod.Post, requestUri, obj?.ToStringContent());
            return SendAsync(request, HttpCompletionOption.ResponseContentRead, CancellationToken.None);
        }

        public static Task<RequestResult> PostAsync(string requestUri, object obj, CancellationToken cancellationToken)
        {
            var request = new ContentedHttpRequestMessage(HttpMethod.Post, requestUri, obj?.ToStringContent());
            return SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken);
        }

        public static Task<RequestResult> PostAsync(string requestUri, HttpContent content)
        {
            var request = new ContentedHttpRequestMessage(HttpMethod.Post, requestUri, content);
            return SendAsync(request, HttpCompletionOption.ResponseContentRead, CancellationToken.None);
        }

        public static Task<RequestResult> PostAsync(string requestUri, HttpContent content, CancellationToken cancellationToken)
        {
            var request = new ContentedHttpRequestMessage(HttpMethod.Post, requestUri, content);
            return SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken);
        }

        public static Task<RequestResult> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken);
        }

        public static Task<RequestResult> SendAsync(HttpRequestMessage request)
        {
            return SendAsync(request, HttpCompletionOption.ResponseContentRead, CancellationToken.None);
        }

        /// <summary>
        /// GatewayClient is resolved anew on each call, because a typed client registered with
        /// AddHttpClient is transient. It is built over handlers pooled by the client factory.
        /// </summary>
        public static Task<RequestResult> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken)
        {
            var handler = serviceProvider.GetRequiredService<GatewayClient>();
            return handler.SendAsync(request, completionOption, cancellationToken);
        }

        /// <summary>
        /// GET variants send no body and expect a RequestResult&lt;T&gt; in return.
        /// </summary>
        public static Task<RequestResult<T>> GetAsync<T>(string requestUri)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            return SendAsync<T>(request, HttpCompletionOption.ResponseContentRead, CancellationToken.None);
        }

        public static Task<RequestResult<T>> GetAsync<T>(string requestUri, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            return SendAsync<T>(request, HttpCompletionOption.ResponseContentRead, cancellationToken);
        }

        public static Task<RequestResult<T>> PostAsync<T>(string requestUri)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, requestUri);
            return SendAsync<T>(request, HttpCompletionOption.ResponseContentRead, CancellationToken.None);
        }

        public static Task<RequestResult<T>> PostAsync<T>(string requestUri, CancellationToken cancellationToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, requestUri);
            return SendAsync<T>(request, HttpCompletionOption.ResponseContentRead, cancellationToken);
        }

        public static Task<RequestResult<T>> PostAsync<T>(string requestUri, string json)
        {
            var content = new StringContent(json ?? string.Empty, Encoding.UTF8, "application/json");
            var request = new ContentedHttpRequestMessage(HttpMethod.Post, requestUri, content);
            return SendAsync<T>(request, HttpCompletionOption.ResponseContentRead, CancellationToken.None);
        }

        public static Task<RequestResult<T>> PostAsync<T>(string requestUri, string json, CancellationToken cancellationToken)
        {
            var content = new StringContent(json ?? string.Empty, Encoding.UTF8, "application/json");
            var request = new ContentedHttpRequestMessage(HttpMethod.Post, requestUri, content);
            return SendAsync<T>(request, HttpCompletionOption.ResponseContentRead, cancellationToken);
        }

        public static Task<RequestResult<T>> PostAsync<T>(string requestUri, object obj)
        {
            var request = new ContentedHttpRequestMessage(HttpMethod.Post, requestUri, obj?.ToStringContent());
            return SendAsync<T>(request, HttpCompletionOption.ResponseContentRead, CancellationToken.None);
        }

        public static Task<RequestResult<T>> PostAsync<T>(string requestUri, object obj, CancellationToken cancellationToken)
        {
            var request = new ContentedHttpRequestMessage(HttpMethod.Post, requestUri, obj?.ToStringContent());
            return SendAsync<T>(request, HttpCompletionOption.ResponseContentRead, cancellationToken);
        }

        public static Task<RequestResult<T>> PostAsync<T>(string requestUri, HttpContent content)
        {
            var request = new ContentedHttpRequestMessage(HttpMethod.Post, requestUri, content);
            return SendAsync<T>(request, HttpCompletionOption.ResponseContentRead, CancellationToken.None);
        }

        public static Task<RequestResult<T>> PostAsync<T>(string requestUri, HttpContent content, CancellationToken cancellationToken)
        {
            var request = new ContentedHttpRequestMessage(HttpMethod.Post, requestUri, content);
            return SendAsync<T>(request, HttpCompletionOption.ResponseContentRead, cancellationToken);
        }

        public static Task<RequestResult<T>> SendAsync<T>(HttpRequestMessage request)
        {
            return SendAsync<T>(request, HttpCompletionOption.ResponseContentRead, CancellationToken.None);
        }

        public static Task<RequestResult<T>> SendAsync<T>(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return SendAsync<T>(request, HttpCompletionOption.ResponseContentRead, cancellationToken);
        }

        /// <summary>
        /// All generic RequestResult&lt;T&gt; overloads funnel here. Failures come back as a result
        /// value rather than an exception.
        /// </summary>
        public static Task<RequestResult<T>> SendAsync<T>(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken)
        {
            var handler = serviceProvider.GetRequiredService<GatewayClient>();
            return handler.SendAsync<T>(request, completionOption, cancellationToken);
        }

        public static Task<T> SendAsync<T>(HttpRequestMessage request, Func<string, T> deserializeCallback)
        {
            return SendAsync<T>(request, HttpCompletionOption.ResponseContentRead, CancellationToken.None, deserializeCallback);
        }

        public static Task<T> SendAsync<T>(HttpRequestMessage request, CancellationToken cancellationToken, Func<string, T> deserializeCallback)
        {
            return SendAsync<T>(request, HttpCompletionOption.ResponseContentRead, cancellationToken, deserializeCallback);
        }

        /// <summary>
        /// Unlike the RequestResult overloads, this path gives the caller's callback the job of
        /// producing T from a string. Failures are rethrown after tracking, so callers must catch
        /// them.
        /// </summary>
        public static Task<T> SendAsync<T>(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken, Func<string, T> deserializeCallback)
        {
            var handler = serviceProvider.GetRequiredService<GatewayClient>();
            return handler.SendAsync<T>(request, completionOption, cancellationToken, deserializeCallback);
        }

        private static IServiceProvider BuildServiceProvider<TAuthorizationProvider>() where TAuthorizationProvider : class, IAuthorizationProvider
        {
            // The handler is scoped and the provider is a singleton, so every handler instance
            // shares one authorization provider.
            var services = new ServiceCollection()
                .AddScoped<GatewayClientHandler>()
                .AddSingleton<IAuthorizationProvider, TAuthorizationProvider>();

            // The retry handler wraps the primary handler, so each retry passes through
            // GatewayClientHandler again and its authorization checks run once per attempt.
            services.AddHttpClient<GatewayClient>()
                .ConfigurePrimaryHttpMessageHandler<GatewayClientHandler>()
                .AddTransientHttpErrorPolicy(RetryPolicy);

            var provider = services.BuildServiceProvider();
            return provider;
        }

        private static IAsyncPolicy<HttpResponseMessage> RetryPolicy(PolicyBuilder<HttpResponseMessage> builder)
        {
            // There are up to 3 retries for network errors, 5xx and 408 responses, with waits of i
            // × 1024 ms: 1024, 2048 and 3072 ms, 6144 ms in total. All of these fall inside the
            // client's 8 second timeout, which covers the whole send including retries.
            return builder.WaitAndRetryAsync(3, i => TimeSpan.FromMilliseconds(i * 1024), OnRetry);
        }

        private static void OnRetry(DelegateResult<HttpResponseMessage> outcome, TimeSpan timeSpan, int i, Context ctx)
        {
        }

        /// <summary>
        /// These are the event properties shared by analytics and crash reports. The request must
        /// have a non-null RequestUri.
        /// </summary>
        private static Dictionary<string, string> GetProperties(this HttpRequestMessage request)
        {
            return new Dictionary<string, string>
            {
                ["Environment"] = AppSettings.Environment,
                ["RequestUri"] = request.RequestUri.ToString(),
                ["Method"] = request.Method.ToString()
            };
        }

        /// <summary>
        /// Forwards to the request that produced the response, so failures reading a response are
        /// reported the same way as send failures.
        /// </summary>
        private static void Track(this HttpResponseMessage response, Exception exception)
        {
            response.RequestMessage.Track(exception);
        }

        /// <summary>
        /// Runs fire-and-forget: callers return before the body attachment has been read and the
        /// crash report has been sent.
        /// </summary>
        private static async void Track(this HttpRequestMessage request, Exception exception)
        {
            var properties = request.GetProperties();

            // Both checks can match, because a timeout may be wrapped together with a request
            // exception; Type then ends as "Failed".
            if (exception.Has<TimeoutException>())
            {
                Analytics.TrackEvent("请求超时", properties);
                properties["Type"] = "Timeout";
            }

            if (exception.Has<HttpRequestException>())
            {
                Analytics.TrackEvent("请求失败", properties);
                properties["Type"] = "Failed";
            }

            // The crash report receives the same dictionary, now possibly with Type set, plus the
            // body attachment if one could be built.
            Crashes.TrackError(exception, properties, await request.GetAttachmentsAsync().ConfigureAwait(false));
        }

        /// <summary>
        /// Re-emits the request body as indented UTF-8 JSON. If reading or parsing fails, for
        /// example on an empty or non-JSON body, that failure is reported on its own and no
        /// attachment is returned.
        /// </summary>
        private static async Task<ErrorAttachmentLog[]> GetAttachmentsAsync(this HttpRequestMessage request)
        {
            try
            {
                // A request without content yields no attachment.
                if (request.Content is { } content)
                {
                    using var stream = await content.ReadAsStreamAsync().ConfigureAwait(false);
                    // Decoding uses the encoding GetEncoding returns for the content, falling back
                    // to UTF-8.
                    using var reader = new StreamReader(stream, content.GetEncoding() ?? Encoding.UTF8);
                    using var jsonReader = new JsonTextReader(reader);
                    var attachment = ErrorAttachmentLog.AttachmentWithBinary(
                        Encoding.UTF8.GetBytes(JToken.ReadFrom(jsonReader).ToString(Formatting.Indented)),
                        "Request.json",
                        "application/json");
                    return new[] { attachment };
                }
            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception, request.GetProperties());
            }

            return Array.Empty<ErrorAttachmentLog>();
        }

        /// <summary>
        /// Sits innermost in the pipeline over an HttpClientHandler that decompresses every
        /// supported encoding. It passes requests through unchanged and inspects each response for
        /// the authorization provider.
        /// </summary>
        private sealed class GatewayClientHandler : MessageProcessingHandler
        {
            private readonly IAuthorizationProvider provider;

            public GatewayClientHandler(IAuthorizationProvider provider) : base(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All })
            {
                this.provider = provider;
            }

            protected override HttpRequestMessage ProcessRequest(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                return request;
            }

            protected override HttpResponseMessage ProcessResponse(HttpResponseMessage response, CancellationToken cancellationToken)
            {
                // When a response carries an Authorization header, its first value goes to
                // Invalidate. Without the header the provider is not called.
                if (response.Headers.TryGetValues("Authorization", out var values))
                {
                    provider.Invalidate(values.FirstOrDefault());
                }

                // On a 401 the body's message is handed to Unauthorized. The response is still
                // returned unchanged, so the caller's own deserialization runs afterwards.
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    provider.Unauthorized(GetMessage(response));
                }

                return response;
            }

            /// <summary>
            /// Any read or parse failure is tracked against the originating request, and the method
            /// then returns null.
            /// </summary>
            private static string GetMessage(HttpResponseMessage response)
            {
                try
                {
                    return response.ReadAs<RequestResult>().Message;
                }
                catch (Exception exception)
                {
                    response.Track(exception);
                }

                return null;
            }
        }

        /// <summary>
        /// The typed client created by the HTTP client factory. Its first two SendAsync forms turn
        /// failures into RequestResult values, and the callback form rethrows them.
        /// </summary>
        private sealed class GatewayClient
        {
            /// <summary>
            /// Computed once per process, since the value depends only on the entry assembly and
            /// the runtime.
            /// </summary>
            private static readonly string userAgent;
            private readonly HttpClient client;

            static GatewayClient()
            {
                userAgent = GetUserAgent();
            }

            /// <summary>
            /// Defaults are set on each new HttpClient instance. Authorization is copied from the
            /// provider at construction, so a later change to provider.Authentication only affects
            /// clients resolved after that change. TryParseAdd skips a value it cannot parse
            /// instead of throwing.
            /// </summary>
            public GatewayClient(HttpClient client, IAuthorizationProvider provider)
            {
                var headers = client.DefaultRequestHeaders;
                headers.UserAgent.TryParseAdd(userAgent);
                headers.AcceptCharset.TryParseAdd("utf-8; q=1.0");
                headers.AcceptLanguage.TryParseAdd("zh-CN, zh; q=1.0");
                headers.AcceptEncoding.TryParseAdd("gzip, deflate, br");
                headers.Authorization = provider.Authentication;
                // When this timeout expires, HttpClient throws a TaskCanceledException with a
                // TimeoutException inside it. The catch blocks below rely on that to tell a
                // timeout from a caller's cancellation.
                client.Timeout = TimeSpan.FromSeconds(8.0);
                this.client = client;
            }

            public async Task<RequestResult> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken)
            {
                try
                {
                    return await client.SendAsync<RequestResult>(request, completionOption, cancellationToken, null).ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    // Every failure is tracked first, including cancellation by the caller.
                    request.Track(exception);

                    // A cancellation counts as Timeout only when a TimeoutException is found
                    // within it. Other HttpRequestExceptions get a fixed user-facing connection
                    // message, and anything else keeps its own HResult and message.
                    if (exception is TaskCanceledException)
                    {
                        return exception.Has<TimeoutException>() ? RequestResult.Timeout : RequestResult.Canceled;
                    }

                    if (exception is HttpRequestException)
                    {
                        return new RequestResult(exception.HResult, "连接失败，请检查网络状态和系统代理设置");
                    }

                    return new RequestResult(exception.HResult, exception.Message);
                }
            }

            public async Task<RequestResult<T>> SendAsync<T>(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken)
            {
                try
                {
                    return await client.SendAsync<RequestResult<T>>(request, completionOption, cancellationToken, null).ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    request.Track(exception);

                    if (exception is TaskCanceledException)
                    {
                        // Uses the same mapping as the non-generic overload, with the payload left
                        // at default(T).
                        return exception.Has<TimeoutException>() ? RequestResult<T>.Timeout : RequestResult<T>.Canceled;
                    }

                    if (exception is HttpRequestException)
                    {
                        return new RequestResult<T>(exception.HResult, "连接失败，请检查网络状态和系统代理设置", default(T));
                    }

                    return new RequestResult<T>(exception.HResult, exception.Message, default(T));
                }
            }

            public async Task<T> SendAsync<T>(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken, Func<string, T> deserializeCallback)
            {
                try
                {
                    return await client.SendAsync(request, completionOption, cancellationToken, deserializeCallback).ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    // The failure is tracked, then rethrown unchanged with its original stack.
                    request.Track(exception);
                    throw;
                }
            }

            /// <summary>
            /// The entry assembly must exist and carry both attributes. Otherwise this throws
            /// inside the static constructor and GatewayClient cannot be created for the rest of
            /// the process.
            /// </summary>
            private static string GetUserAgent()
            {
                var assembly = Assembly.GetEntryAssembly();
                var title = assembly.GetCustomAttribute<AssemblyTitleAttribute>();
                var version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
                return $"{title.Title}/{version.InformationalVersion} ({Environment.OSVersion.VersionString}; {RuntimeInformation.OSArchitecture.ToDisplayName()}; {RuntimeInformation.ProcessArchitecture.ToDisplayName()}) ({RuntimeInformation.FrameworkDescription}) Chromium/79.0.3945.130";
            }
        }
    }
}
