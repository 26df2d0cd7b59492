/*
 * Request parameters for changing one group member's settings. The group and member identify the
 * target, and ModifyFlag is fixed at construction. Settable values cover mute time, message flag,
 * name card, role and custom data.
 */
using AlriRa.QCloud.TIM.Grouping;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Grouping
{
    public sealed class ModifyGroupMemberInfoParameter : StringifyObject
    {
        [JsonProperty("group_modify_member_info_group_id")]
        public string GroupID { get; }

        [JsonProperty("group_modify_member_info_identifier")]
        public string Identifier { get; }

        [JsonProperty("group_modify_member_info_shutup_time")]
        public uint ShutupTime { get; set; }

        [JsonProperty("group_modify_member_info_msg_flag")]
        public uint MessageFlag { get; set; }

        [JsonProperty("group_modify_member_info_name_card")]
        public string NameCard { get; set; }

        [JsonProperty("group_modify_member_info_member_role")]
        public GroupMemberRole Role { get; set; }

        [JsonProperty("group_modify_member_info_modify_flag")]
        public ModifyGroupMemberInfoFlag ModifyFlag { get; }

        /// <summary>
        /// Assigning this, or any other settable property, after construction leaves ModifyFlag
        /// unchanged, since ModifyFlag has no setter.
        /// </summary>
        [JsonProperty("group_modify_member_info_custom_info")]
        public IEnumerable<CustomGroupMemberInfo> CustomInfos { get; set; }

        public ModifyGroupMemberInfoParameter(string groupID, string identifier, ModifyGroupMemberInfoFlag modifyFlag)
        {
            GroupID = groupID;
            Identifier = identifier;
            ModifyFlag = modifyFlag;
        }

        /// <summary>
        /// When at least one custom entry is passed, Custom is ORed into the given flag, e.g. a
        /// flag F with two entries becomes F | Custom. A null or empty array leaves the flag as
        /// given.
        /// </summary>
        public ModifyGroupMemberInfoParameter(string groupID, string identifier, ModifyGroupMemberInfoFlag modifyFlag, params CustomGroupMemberInfo[] customInfos)
        {
            GroupID = groupID;
            Identifier = identifier;
            ModifyFlag = modifyFlag;
            CustomInfos = customInfos;

            if (customInfos != null && customInfos.Length > 0)
            {
                ModifyFlag = ModifyFlag | ModifyGroupMemberInfoFlag.Custom;
            }
        }
    }
}
