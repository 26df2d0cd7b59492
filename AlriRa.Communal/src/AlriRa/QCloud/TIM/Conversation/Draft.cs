/*
 * JSON model of a conversation draft: free user text, the draft message and its edit time, all
 * with public setters so it can be filled in as well as read.
 */
using AlriRa.QCloud.TIM.Conversation;
using AlriRa.QCloud.TIM.Messaging;
using Newtonsoft.Json;
using System;
using Newtonsoft.Json.Converters;

namespace AlriRa.QCloud.TIM.Conversation
{
    public sealed class Draft
    {
        [JsonProperty("draft_user_define")]
        public string UserDefine { get; set; }

        [JsonProperty("draft_msg")]
        public Message Message { get; set; }

        [JsonProperty("draft_edit_time")]
        [JsonConverter(typeof(UnixTimestampConverter))]
        public DateTime EditTime { get; set; }
    }
}
