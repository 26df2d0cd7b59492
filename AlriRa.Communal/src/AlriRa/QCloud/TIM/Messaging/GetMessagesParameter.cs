/*
 * Options for fetching a message list: a count, two direction flags and an optional message to
 * continue from.
 */
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Messaging
{
    public sealed class GetMessagesParameter : System.StringifyObject
    {
        [JsonProperty("msg_getmsglist_param_count")]
        public uint Count { get; set; }

        [JsonProperty("msg_getmsglist_param_is_remble")]
        public bool IsRemble { get; set; }

        [JsonProperty("msg_getmsglist_param_is_forward")]
        public bool IsForward { get; set; }

        [JsonProperty("msg_getmsglist_param_last_msg")]
        public Message Last { get; set; }


        /// <summary>
        /// The defaults are Count 128, IsRemble true, IsForward false and Last null, so new
        /// GetMessagesParameter() asks for 128 messages with no starting message.
        /// </summary>
        public GetMessagesParameter(
            uint count = 128,
            bool isRemble = true,
            bool isForward = default,
            Message last = default)
        {
            Count = count;
            IsRemble = isRemble;
            IsForward = isForward;
            Last = last;
        }

    }
}
