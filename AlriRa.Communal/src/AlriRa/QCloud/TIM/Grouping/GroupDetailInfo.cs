/*
 * The full description of a group, read from the group_detial_info keys: owner and identity, join
 * settings, descriptive texts, member counts, visibility flags, times and message sequence. Every
 * property is a plain value with no checks. The extra group_detial_info_notification property
 * carries JsonIgnore, so the notification key is written only once.
 */
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Grouping
{
    public sealed class GroupDetailInfo
    {
        [JsonProperty("group_detial_info_owener_identifier")]
        public string Owener { get; set; }

        [JsonProperty("group_detial_info_group_id")]
        public string GroupID { get; set; }

        [JsonProperty("group_detial_info_group_name")]
        public string GroupName { get; set; }

        [JsonProperty("group_detial_info_group_type")]
        public GroupType GroupType { get; set; }

        [JsonProperty("group_detial_info_add_option")]
        public AddOption AddOption { get; set; }

        [JsonProperty("group_detial_info_face_url")]
        public string FaceUrl { get; set; }

        /// <summary>
        /// InfoSeq and the message sequence are int here, while GroupBaseInfo uses uint for its
        /// sequences, so values here must fit in int.
        /// </summary>
        [JsonProperty("group_detial_info_info_seq")]
        public int InfoSeq { get; set; }

        /// <summary>
        /// CreateTime, LastInfoTime and LastMessageTime stay raw int values with no converter,
        /// unlike the DateTime fields in the messaging types.
        /// </summary>
        [JsonProperty("group_detial_info_create_time")]
        public int CreateTime { get; set; }

        [JsonProperty("group_detial_info_is_shutup_all")]
        public bool IsShutupAll { get; set; }

        [JsonProperty("group_detial_info_notification")]
        public string Notification { get; set; }

        /// <summary>
        /// The notification under its JSON name, as the older callers read it.
        /// </summary>
        [JsonIgnore]
        public string group_detial_info_notification => Notification;

        [JsonProperty("group_detial_info_introduction")]
        public string Introduction { get; set; }

        [JsonProperty("group_detial_info_member_num")]
        public int MemberNumber { get; set; }

        [JsonProperty("group_detial_info_max_member_num")]
        public int MaximumNumber { get; set; }

        [JsonProperty("group_detial_info_online_member_num")]
        public int OnlineMember { get; set; }

        /// <summary>
        /// Searchable and Visible are ints, not bools, so callers compare them as numbers.
        /// </summary>
        [JsonProperty("group_detial_info_searchable")]
        public int Searchable { get; set; }

        [JsonProperty("group_detial_info_visible")]
        public int Visible { get; set; }

        [JsonProperty("group_detial_info_last_info_time")]
        public int LastInfoTime { get; set; }

        [JsonProperty("group_detial_info_next_msg_seq")]
        public int NextMessageSeq { get; set; }

        [JsonProperty("group_detial_info_last_msg_time")]
        public int LastMessageTime { get; set; }
    }
}
