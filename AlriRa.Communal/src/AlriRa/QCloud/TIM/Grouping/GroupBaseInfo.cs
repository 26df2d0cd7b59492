/*
 * A short summary of one group, read from the group_base_info keys: its identity and type, avatar,
 * sequence counters, message flag, mute-all state and the caller's own info.
 */
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Grouping
{
    public class GroupBaseInfo
    {
        /// <summary>
        /// ID, GroupName and GroupType have private setters, so only deserialization through
        /// JsonProperty or code in this class can change them; the other properties are writable.
        /// </summary>
        [JsonProperty("group_base_info_group_id")]
        public string ID { get; private set; }

        [JsonProperty("group_base_info_group_name")]
        public string GroupName { get; private set; }

        [JsonProperty("group_base_info_group_type")]
        public GroupType GroupType { get; private set; }

        [JsonProperty("group_base_info_face_url")]
        public string FaceUrl { get; set; }

        [JsonProperty("group_base_info_info_seq")]
        public uint InfoSeq { get; set; }

        [JsonProperty("group_base_info_lastest_seq")]
        public uint LastestSeq { get; set; }

        [JsonProperty("group_base_info_readed_seq")]
        public uint ReadedSeq { get; set; }

        [JsonProperty("group_base_info_msg_flag")]
        public uint MsgFlag { get; set; }

        [JsonProperty("group_base_info_is_shutup_all")]
        public bool IsShutupAll { get; set; }

        /// <summary>
        /// SelfInfo is typed object, so it receives whatever Newtonsoft.Json builds for an untyped
        /// value, such as a JObject for a JSON object.
        /// </summary>
        [JsonProperty("group_base_info_self_info")]
        public object SelfInfo { get; set; }
    }
}
