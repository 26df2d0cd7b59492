using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace System.Net.Http {
    /// <summary>
    /// Http 请求结果
    /// </summary>
    public interface IRequestResult {

        /// <summary>
        /// 是否请求成功
        /// </summary>
        bool IsSuccess { get; }

        /// <summary>
        /// 状态码
        /// </summary>
         decimal Code { get; }

        /// <summary>
        /// 消息
        /// </summary>
         string Message { get; }
    }

    /// <summary>
    /// Http 请求结果
    /// </summary>
    public interface IRequestResult<out T> : IRequestResult {

        /// <summary>
        /// 数据
        /// </summary>
        T Data { get; }
    }

}
