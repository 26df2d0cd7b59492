using System.Diagnostics;
using System.Net.Http.Abstracts;

using Newtonsoft.Json;

namespace System.Net.Http
{
    /// <summary>
    ///     提供服务器响应的请求结果。
    /// </summary>
    [DebuggerDisplay("IsSuccess: {IsSuccess}, Code: {Code}, Message: {Message}")]
    public class RequestResult : IRequestResult
    {
        /// <summary>
        ///     获取一个值，该值指示客户端是否获得服务器返回的预期结果。
        /// </summary>
        /// <value>
        ///     <c>true</c> 表示中服务器正确的返回了预期结果；否则为 <c>false</c>。
        /// </value>
        public bool IsSuccess => Code == 200;

        /// <summary>
        ///     获取一个值，该值指示本次请求操作是否超时。
        /// </summary>
        /// <value>
        ///     <c>true</c> 表示操作已超时；否则为 <c>false</c>。
        /// </value>
        public bool IsTimeout => Code == WAIT_TIMEOUT;

        /// <summary>
        ///     获取一个值，该值指示请求操作是否被用户取消。
        /// </summary>
        /// <value>
        ///     <c>true</c> 表示操作被用户取消；否则为 <c>false</c>。
        /// </value>
        public bool IsCanceled => Code == ERROR_CANCELLED;

        /// <summary>
        ///     获取请求结果返回的错误代码。
        /// </summary>
        /// <value>
        ///     请求结果返回的错误代码。
        /// </value>
        public decimal Code { get; }

        /// <summary>
        ///     获取请求结果返回的提示信息或服务器返回的响应。
        /// </summary>
        /// <value>
        ///     请求结果返回的提示信息或服务器返回的响应。
        /// </value>
        public string Message { get; }

        /// <summary>
        ///     初始化 <see cref="RequestResult" /> 的新实例。
        /// </summary>
        /// <param name="code">
        ///     结果代码。
        /// </param>
        /// <param name="message">
        ///     提示信息或服务器返回的响应。
        /// </param>
        public RequestResult(decimal code, string message)
        {
            // The shared Canceled and Timeout instances are built through this constructor, so it
            // sets exactly the code and message it is given.
            Code    = code;
            Message = message;
        }

        /// <summary>
        ///     初始化 <see cref="RequestResult" /> 的新实例。
        /// </summary>
        /// <param name="code">
        ///     结果代码。
        /// </param>
        /// <param name="message">
        ///     提示信息或服务器返回的响应。
        /// </param>
        /// <param name="errorCode">
        ///     错误代码。
        /// </param>
        /// <param name="errorMessage">
        ///     错误信息。
        /// </param>
        [JsonConstructor]
        protected RequestResult([JsonProperty("code")] decimal code,    [JsonProperty("message")] string message,
                                [JsonProperty("errcode")] decimal? errorCode, [JsonProperty("errmsg")] string errorMessage)
        {
            // A result counts as an error only when errcode is present or errmsg is non-empty;
            // otherwise the code and message fields are kept as sent.
            if (errorCode is null && string.IsNullOrEmpty(errorMessage))
            {
                Code    = code;
                Message = message;
            }
            else
            {
                // If errmsg is set but errcode is absent, Code becomes 0, so IsSuccess is false
                // even when the code field was 200.
                Code    = errorCode.GetValueOrDefault();
                Message = errorMessage!;
            }
        }

        /// <summary>
        ///     (内部保留)。
        /// </summary>
        /// <param name="result">
        ///     (内部保留)。
        /// </param>
        /// <returns>
        ///     (内部保留)。
        /// </returns>
        public static bool operator true(RequestResult? result)
        {
            // With these operators an instance can be tested directly in if or &&; a null
            // reference counts as failure rather than throwing.
            return result != null && result.Code == 200;
        }

        /// <summary>
        ///     (内部保留)。
        /// </summary>
        /// <param name="result">
        ///     (内部保留)。
        /// </param>
        /// <returns>
        ///     (内部保留)。
        /// </returns>
        public static bool operator false(RequestResult? result)
        {
            // Must stay the exact negation of operator true, so that && and || short-circuit
            // consistently.
            return result == null || result.Code != 200;
        }

        /// <summary>
        ///     返回当前实例表示的对象为 JSON 格式的字符表示形式。
        /// </summary>
        /// <returns>
        ///     返回当前实例表示的对象为 JSON 格式的字符表示形式。
        /// </returns>
        public override string ToString() => JsonConvert.SerializeObject(this);

        /// <summary>
        ///     获取“操作已取消”错误代码常量。
        /// </summary>
        /// <value>
        ///     “操作已取消”错误代码常量。
        /// </value>
        protected const decimal ERROR_CANCELLED = 1223;

        /// <summary>
        ///     获取“操作已超时”错误代码常量。
        /// </summary>
        /// <value>
        ///     “操作已超时”错误代码常量。
        /// </value>
        protected const decimal WAIT_TIMEOUT = 258;

        /// <summary>
        ///     获取一个操作已取消的请求结果副本。
        /// </summary>
        /// <value>
        ///     一个操作已取消的请求结果副本。
        /// </value>
        public static RequestResult Canceled { get; } = new RequestResult(ERROR_CANCELLED, "等待的操作已取消。");

        /// <summary>
        ///     获取一个操作已超时的请求结果副本。
        /// </summary>
        /// <value>
        ///     一个操作已超时的请求结果副本。
        /// </value>
        public static RequestResult Timeout { get; } = new RequestResult(WAIT_TIMEOUT, "等待的操作已超时。");
    }
}
