/*
 * Chooses what a member query returns: an info flag, a role filter and optional custom member
 * fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace AlriRa.QCloud.TIM.Grouping
{
    public sealed class GetGroupMemberInfosOption
    {
        [JsonProperty("group_member_get_info_option_info_flag")]
        public ulong InfoFlag { get; set; }

        [JsonProperty("group_member_get_info_option_role_flag")]
        public GroupMemberRoleFlag RoleFlag { get; set; }

        [JsonProperty("group_member_get_info_option_custom_array")]
        public IEnumerable<CustomGroupMemberInfo> CustomInfos { get; set; }


        /// <summary>
        /// With both defaults, InfoFlag is 0xffffffff (the low 32 bits set in a ulong) and RoleFlag
        /// is All; CustomInfos stays null.
        /// </summary>
        public GetGroupMemberInfosOption(
            ulong infoFlag = 0xffffffff,
            GroupMemberRoleFlag roleFlag = GroupMemberRoleFlag.All)
        {
            InfoFlag = infoFlag;
            RoleFlag = roleFlag;
        }

        /// <summary>
        /// A call with no arguments picks the other constructor, because C# prefers an overload
        /// that applies without expanding params. Passing any CustomGroupMemberInfo reaches this
        /// one, and an explicit null array leaves CustomInfos null.
        /// </summary>
        public GetGroupMemberInfosOption(
            ulong infoFlag = 0xffffffff,
            GroupMemberRoleFlag roleFlag = GroupMemberRoleFlag.All,
            params CustomGroupMemberInfo[] customInfos)
        {
            InfoFlag = infoFlag;
            RoleFlag = roleFlag;
            CustomInfos = customInfos;
        }


    }
}
