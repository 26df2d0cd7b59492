/*
 * One group member's record from the group_member_info keys. It is reused for initial members at
 * creation, for query results, and for the sender, operator or changed members inside messages.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Grouping
{
    public class GroupMemberInfo
    {
        [JsonProperty("group_member_info_identifier")]
        public string Identifier { get; set; }

        /// <summary>
        /// JoinTime, ShutupTime and the sequences are uint with no converter, so they stay raw
        /// numbers.
        /// </summary>
        [JsonProperty("group_member_info_join_time")]
        public uint JoinTime { get; set; }

        [JsonProperty("group_member_info_msg_flag")]
        public uint MsgFlag { get; set; }

        [JsonProperty("group_member_info_msg_seq")]
        public uint MsgSeq { get; set; }

        [JsonProperty("group_member_info_shutup_time")]
        public uint ShutupTime { get; set; }

        [JsonProperty("group_member_info_name_card")]
        public string NameCard { get; set; }

        [JsonProperty("group_member_info_member_role")]
        public GroupMemberRole MemberRole { get; set; }

        /// <summary>
        /// The custom fields are a mutable List, null when the key is absent.
        /// </summary>
        [JsonProperty("group_member_info_custom_info")]
        public List<CustomGroupMemberInfo> CustomInfo { get; set; }
    }
}
