/*
 * The element for a group tip event, tagged ElemType.GroupTips and filled only by deserialization,
 * since every property has a private setter. It records the group, the operator, the platform, the
 * time and the tip type, the operator's profiles, and arrays of affected users with their changed
 * profiles and member records, along with group and member changes as GroupChangeInfo and
 * MemberChangeInfo entries.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using AlriRa.QCloud.TIM.Friendship;
using AlriRa.QCloud.TIM.Grouping;

namespace AlriRa.QCloud.TIM.Messaging
{
    public sealed class GroupTipsElem : Elem
    {
        [JsonProperty("group_tips_elem_group_id")]
        public string GroupID { get; private set; }

        [JsonProperty("group_tips_elem_group_name")]
        public string GroupName { get; private set; }

        [JsonProperty("group_tips_elem_op_user")]
        public string OpUser { get; private set; }

        [JsonProperty("group_tips_elem_platform")]
        public string Platform { get; private set; }

        /// <summary>
        /// Time is read through UnixTimestampConverter instead of Newtonsoft.Json's default date
        /// handling.
        /// </summary>
        [JsonProperty("group_tips_elem_time")]
        [JsonConverter(typeof(UnixTimestampConverter))]
        public DateTime Time { get; private set; }

        [JsonProperty("group_tips_elem_tip_type")]
        public GroupTipType TipType { get; private set; }

        [JsonProperty("group_tips_elem_op_user_info")]
        public UserProfile OpUserProfile { get; private set; }

        [JsonProperty("group_tips_elem_op_group_memberinfo")]
        public GroupMemberInfo OpGroupMemberInfo { get; private set; }

        /// <summary>
        /// Unlike GetGroupMemberInfos and Message, no constructor replaces missing arrays here, so
        /// each of these collections is null when its key is absent.
        /// </summary>
        [JsonProperty("group_tips_elem_user_array")]
        public ReadOnlyCollection<string> Users { get; private set; }

        [JsonProperty("group_tips_elem_changed_user_info_array")]
        public ReadOnlyCollection<UserProfile> ChangedUserProfiles { get; private set; }

        [JsonProperty("group_tips_elem_changed_group_memberinfo_array")]
        public ReadOnlyCollection<GroupMemberInfo> ChangedGroupMemberInfos { get; private set; }

        [JsonProperty("group_tips_elem_group_change_info_array")]
        public ReadOnlyCollection<GroupChangeInfo> GroupChangeInfos { get; private set; }

        [JsonProperty("group_tips_elem_member_change_info_array")]
        public ReadOnlyCollection<MemberChangeInfo> MemberChangeInfos { get; private set; }


        public GroupTipsElem() :
            base(ElemType.GroupTips)
        { }

    }
}
