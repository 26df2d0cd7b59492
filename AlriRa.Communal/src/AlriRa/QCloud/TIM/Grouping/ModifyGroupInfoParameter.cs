/*
 * Describes a change to an existing group. The group ID and ModifyFlag have no setter, so the flag
 * chosen at construction is the one sent. The name, owner, texts, join and visibility settings,
 * mute-all, member limit and custom fields carry the new values.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace AlriRa.QCloud.TIM.Grouping
{
    public sealed class ModifyGroupInfoParameter : System.StringifyObject
    {
        [JsonProperty("group_modify_info_param_group_id")]
        public string ID { get; }

        [JsonProperty("group_modify_info_param_group_name")]
        public string Name { get; set; }

        [JsonProperty("group_modify_info_param_owner")]
        public string Owner { get; set; }

        [JsonProperty("group_modify_info_param_face_url")]
        public string FaceUrl { get; set; }

        [JsonProperty("group_modify_info_param_add_option")]
        public AddOption AddOption { get; set; }

        [JsonProperty("group_modify_info_param_modify_flag")]
        public ModifyGroupInfoFlag ModifyFlag { get; }

        [JsonProperty("group_modify_info_param_introduction")]
        public string Introduction { get; set; }

        [JsonProperty("group_modify_info_param_notification")]
        public string Notification { get; set; }

        [JsonProperty("group_modify_info_param_visible")]
        public uint visible { get; set; }

        [JsonProperty("group_modify_info_param_searchable")]
        public uint Searchable { get; set; }

        [JsonProperty("group_modify_info_param_is_shutup_all")]
        public bool IsShutupAll { get; set; }

        [JsonProperty("group_modify_info_param_max_member_num")]
        public uint MaxMemberNumber { get; set; }

        [JsonProperty("group_modify_info_param_custom_info")]
        public IEnumerable<CustomGroupInfo> CustomInfos { get; set; }


        /// <summary>
        /// Only ID and ModifyFlag are set; the value properties keep their defaults until assigned.
        /// </summary>
        public ModifyGroupInfoParameter(string id, ModifyGroupInfoFlag modifyFlag)
        {
            ID = id;
            ModifyFlag = modifyFlag;

        }

        public ModifyGroupInfoParameter(
            string id,
            ModifyGroupInfoFlag modifyFlag,
            params CustomGroupInfo[] groupInfos)
        {
            ID = id;
            ModifyFlag = modifyFlag;
            CustomInfos = groupInfos;

            // With the null-conditional, a null array compares as false, so only a non-empty array
            // adds Custom. For example, flag Name with two CustomGroupInfo values becomes Name |
            // Custom. No custom values, or an explicit null, leaves the flag as it was passed.
            if (groupInfos?.Length > 0)
            {
                ModifyFlag |= ModifyGroupInfoFlag.Custom;
            }

        }

    }
}
