using Newtonsoft.Json;

namespace AlriRa.Teacher.Models.Messages
{
    /// <summary>
    /// 一条通知：即时通信文本消息的内容（JSON）。<typeparamref name="T"/> 为该类通知的信息。
    /// </summary>
    public abstract class MessageBase<T> where T : MessageInfoBase
    {
        /// <summary>
        /// 通知的类别
        /// </summary>
        [JsonProperty("msgType")]
        public MessageType MsgType { get; private set; }

        /// <summary>
        /// 通知的文字
        /// </summary>
        [JsonProperty("content")]
        public string Content { get; private set; }

        /// <summary>
        /// 通知的信息
        /// </summary>
        [JsonProperty("data")]
        public T Data { get; private set; }
    }
}
