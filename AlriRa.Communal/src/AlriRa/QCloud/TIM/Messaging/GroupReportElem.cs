/*
 * The element for a group report message, tagged ElemType.GroupReport. Every property has a
 * private setter, so its values come from JSON deserialization: the group, the report text, the
 * operator and that operator's profiles, user data, the platform and the report type. The profiles
 * reuse UserProfile and GroupMemberInfo from the friendship and grouping namespaces.
 */
using Newtonsoft.Json;
using AlriRa.QCloud.TIM.Friendship;
using AlriRa.QCloud.TIM.Grouping;

namespace AlriRa.QCloud.TIM.Messaging
{
    /// <summary>
    /// 群举报消息
    /// </summary>
    public sealed class GroupReportElem : Elem
    {
        /// <summary>
        /// 群ID
        /// </summary>
        [JsonProperty("group_report_elem_group_id")]
        public string GroupID { get; private set; }

        /// <summary>
        /// 群名称
        /// </summary>
        [JsonProperty("group_report_elem_group_name")]
        public string GroupName { get; private set; }

        /// <summary>
        /// 举报原因
        /// </summary>
        [JsonProperty("group_report_elem_msg")]
        public string Reason { get; private set; }

        /// <summary>
        /// 举报人当前身份 ID
        /// </summary>
        [JsonProperty("group_report_elem_op_user")]
        public string OpUser { get; private set; }

        /// <summary>
        /// 自定义数据参数
        /// </summary>
        [JsonProperty("group_report_elem_user_data")]
        public string UserData { get; private set; }

        /// <summary>
        /// 平台信息
        /// </summary>
        [JsonProperty("group_report_elem_platform")]
        public string Platform { get; private set; }

        /// <summary>
        /// 举报人资料
        /// </summary>
        [JsonProperty("group_report_elem_op_user_info")]
        public UserProfile OpUserProfile { get; private set; }

        /// <summary>
        /// 举报人群资料
        /// </summary>
        [JsonProperty("group_report_elem_op_group_memberinfo")]
        public GroupMemberInfo OpGroupMemberInfo { get; private set; }

        /// <summary>
        /// 举报回复类型
        /// </summary>
        [JsonProperty("group_report_elem_report_type")]
        public GroupReportType GroupReportType { get; private set; }


        /// <summary>
        /// The public parameterless constructor only fixes the element type. An element built this
        /// way in code has every property null or default, because nothing outside the class can
        /// set them.
        /// </summary>
        public GroupReportElem() :
            base(ElemType.GroupReport)
        { }
    }
}
