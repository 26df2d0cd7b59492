/*
 * Carries the settings for creating a group, with each property bound to a fixed JSON key through
 * JsonProperty. The constructor fills only the identity, the group type and the join option. The
 * descriptive texts, the member limit, the initial members and the custom fields keep their
 * defaults (null or 0) until they are assigned.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace AlriRa.QCloud.TIM.Grouping
{
    public sealed class CreateGroupParameter : System.StringifyObject
    {
        /// <summary>
        /// 指定群 ID。
        /// </summary>
        [JsonProperty("create_group_param_group_id")]
        public string ID { get; set; }

        /// <summary>
        /// 群名称。
        /// </summary>
        [JsonProperty("create_group_param_group_name")]
        public string Name { get; set; }

        /// <summary>
        /// 头像 URL。
        /// </summary>
        [JsonProperty("create_group_param_face_url")]
        public string FaceUrl { get; set; }

        /// <summary>
        /// 群类型。
        /// </summary>
        [JsonProperty("create_group_param_group_type")]
        public GroupType GroupType { get; set; }

        /// <summary>
        /// 申请加群选项。
        /// </summary>
        [JsonProperty("create_group_param_add_option")]
        public AddOption AddOption { get; set; }

        /// <summary>
        /// 群简介。
        /// </summary>
        [JsonProperty("create_group_param_introduction")]
        public string Introduction { get; set; }

        /// <summary>
        /// 群公告。
        /// </summary>
        [JsonProperty("create_group_param_notification")]
        public string Notification { get; set; }

        /// <summary>
        /// 最大群成员数量。
        /// </summary>
        [JsonProperty("create_group_param_max_member_num")]
        public int MaxMemberNumber { get; set; }

        /// <summary>
        /// 初始群成员列表。
        /// </summary>
        [JsonProperty("create_group_param_group_member_array")]
        public List<GroupMemberInfo> GroupMembers { get; set; }

        /// <summary>
        /// 群自定义字段。
        /// </summary>
        [JsonProperty("create_group_param_custom_info")]
        public List<CustomGroupInfo> CustomInfos { get; set; }


        /// <summary>
        /// Group type defaults to GroupType.Public and join option to AddOption.Any, so new
        /// CreateGroupParameter("g1", "Chat") gives a group of that type with MaxMemberNumber still
        /// 0 and both lists null. Neither id nor name is checked for null or empty.
        /// </summary>
        public CreateGroupParameter(
            string id,
            string name,
            GroupType groupType = GroupType.Public,
            AddOption addOption = AddOption.Any)
        {
            ID = id;
            Name = name;
            GroupType = groupType;
            AddOption = addOption;
        }
    }
}
