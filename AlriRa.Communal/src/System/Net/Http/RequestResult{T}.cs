/*
 * Adds a typed Data payload to RequestResult. The JSON constructor reads "data" together with the
 * base fields, so an "errcode" or a non-empty "errmsg" in the payload still replaces code and
 * message in the base class.
 */
using System.Diagnostics;
using System.Net.Http.Abstracts;

using Newtonsoft.Json;

namespace System.Net.Http
{
    [DebuggerDisplay("IsSuccess: {IsSuccess}, Code: {Code}, Message: {Message}, Data: {Data}")]
    public class RequestResult<T> : RequestResult, IRequestResult<T>
    {
        public T Data { get; }

        public RequestResult(decimal code, string message, T data = default) : base(code, message)
        {
            Data = data;
        }

        [JsonConstructor]
        protected RequestResult([JsonProperty("code")] decimal code,       [JsonProperty("message")] string message,
                                [JsonProperty("errcode")] decimal? errorCode, [JsonProperty("errmsg")] string errorMessage,
                                [JsonProperty("data")] T data = default) : base(code, message, errorCode, errorMessage)
        {
            Data = data;
        }

        /// <summary>
        /// new hides the base Canceled and Timeout with typed instances whose Data is default(T);
        /// their codes match the base IsCanceled and IsTimeout checks.
        /// </summary>
        public new static RequestResult<T> Canceled { get; } = new RequestResult<T>(ERROR_CANCELLED, "等待的操作已取消。");

        public new static RequestResult<T> Timeout { get; } = new RequestResult<T>(WAIT_TIMEOUT, "等待的操作已超时。");
    }
}
