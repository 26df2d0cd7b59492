using AlriRa.QCloud.TIM.Friendship;
using AlriRa.QCloud.TIM.Grouping;
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Messaging
{
    /// <summary>
    /// One group tip as the older subscribers read it: the group, the kind of tip and who
    /// caused it.
    /// </summary>
    public sealed class GroupNotice
    {
        [JsonProperty("group_tips_elem_group_id")]
        public string GroupID { get; private set; }

        [JsonProperty("group_tips_elem_tip_type")]
        public GroupNoticeType TipType { get; private set; }

        [JsonProperty("group_tips_elem_op_group_memberinfo")]
        public GroupMemberInfo OpGroupMemberInfo { get; private set; }

        [JsonProperty("group_tips_elem_op_user_info")]
        public UserProfile OpUserInfo { get; private set; }
    }
}
