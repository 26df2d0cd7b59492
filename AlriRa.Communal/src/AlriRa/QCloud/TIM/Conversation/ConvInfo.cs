/*
 * Read-only model of one conversation as delivered in JSON. Newtonsoft fills the private setters
 * from the snake_case names, and the activity time passes through UnixTimestampConverter.
 */
using AlriRa.QCloud.TIM.Conversation;
using AlriRa.QCloud.TIM.Messaging;
using Newtonsoft.Json;
using System;
using Newtonsoft.Json.Converters;

namespace AlriRa.QCloud.TIM.Conversation
{
    public sealed class ConvInfo
    {
        [JsonProperty("conv_id")]
        public string ID { get; private set; }

        [JsonProperty("conv_type")]
        public ConvType Type { get; private set; }

        [JsonProperty("conv_owner")]
        public string Owner { get; private set; }

        [JsonProperty("conv_unread_num")]
        public ulong Unread { get; private set; }

        [JsonProperty("conv_is_has_draft")]
        public bool IsHasDraft { get; private set; }

        [JsonProperty("conv_draft")]
        public Draft Draft { get; private set; }

        /// <summary>
        /// Draft and LastMessage each come with a separate presence flag. Nothing in this class
        /// ties a flag to its object, so read both together.
        /// </summary>
        [JsonProperty("conv_is_has_lastmsg")]
        public bool IsHasLastMessage { get; private set; }

        [JsonProperty("conv_last_msg")]
        public Message LastMessage { get; private set; }

        [JsonProperty("conv_active_time")]
        [JsonConverter(typeof(UnixTimestampConverter))]
        public DateTime ActiveTime { get; private set; }
    }
}
