/*
 * A chat message: conversation and sender details, priority, status and read flags, sequence
 * values, custom data, sender profiles, offline push settings and an ordered list of Elem parts.
 * In code, a message starts from elements, either through the public constructor or through the
 * int and string conversions. ID, both times and Elems have no public setter, so only the
 * constructors or deserialization fill them.
 */
using System.Collections.ObjectModel;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using AlriRa.QCloud.TIM.Friendship;
using AlriRa.QCloud.TIM.Grouping;

namespace AlriRa.QCloud.TIM.Messaging
{
    public sealed class Message : System.StringifyObject
    {
        [JsonProperty("message_unique_id")]
        public ulong ID { get; private set; }

        [JsonProperty("message_conv_id")]
        public string ConvID { get; set; }

        [JsonProperty("message_conv_type")]
        public ConvType ConvType { get; set; }

        [JsonProperty("message_sender")]
        public string Sender { get; set; }

        [JsonProperty("message_priority")]
        public Priority Priority { get; set; }

        /// <summary>
        /// Both times go through UnixTimestampConverter. Because their setters are private, they
        /// stay at DateTime's default on messages built in code.
        /// </summary>
        [JsonProperty("message_client_time")]
        [JsonConverter(typeof(UnixTimestampConverter))]
        public DateTime ClientTime { get; private set; }

        [JsonProperty("message_server_time")]
        [JsonConverter(typeof(UnixTimestampConverter))]
        public DateTime ServerTime { get; private set; }

        [JsonProperty("message_is_from_self")]
        public bool IsFromSelf { get; set; }

        [JsonProperty("message_is_read")]
        public bool IsRead { get; set; }

        [JsonProperty("message_is_online_msg")]
        public bool IsOnlineMsg { get; set; }

        [JsonProperty("message_is_peer_read")]
        public bool IsPeerRead { get; set; }

        [JsonProperty("message_status")]
        public Status Status { get; set; }

        [JsonProperty("message_rand")]
        public ulong Rand { get; set; }

        [JsonProperty("message_seq")]
        public ulong Seq { get; set; }

        [JsonProperty("message_custom_int")]
        public uint CustomInt { get; set; }

        [JsonProperty("message_custom_str")]
        public string CustomStr { get; set; }

        [JsonProperty("message_elem_array")]
        public ReadOnlyCollection<Elem> Elems { get; }

        [JsonProperty("message_sender_profile")]
        public UserProfile SenderProfile { get; set; }

        [JsonProperty("message_sender_group_member_info")]
        public GroupMemberInfo SenderGroupMemberInfo { get; set; }

        [JsonProperty("message_offlie_push_config")]
        public OfflinePushConfig OffliePushConfig { get; set; }


        /// <summary>
        /// Deserialization passes message_elem_array here; when it is missing or null, Elems
        /// becomes ReadOnlyCollection.Empty&lt;Elem&gt;() instead of null.
        /// </summary>
        [JsonConstructor]
        private Message([JsonProperty("message_elem_array")] ReadOnlyCollection<Elem> elems) =>
            Elems = elems ?? ReadOnlyCollection.Empty<Elem>();

        /// <summary>
        /// ReadOnlyCollection wraps the given array rather than copying it, so later changes to
        /// that array show through Elems; a null array throws ArgumentNullException.
        /// </summary>
        public Message(params Elem[] elems) =>
            Elems = new ReadOnlyCollection<Elem>(elems);


        /// <summary>
        /// Message m = 5 gives one FaceElem with Index 5, and Message m = "hi" gives one TextElem
        /// with Content "hi".
        /// </summary>
        public static implicit operator Message(int value) =>
            new Message(new FaceElem(value));

        public static implicit operator Message(string value) =>
            new Message(new TextElem(value));
    }
}
