/*
 * A request for a group's member list: the group ID, a NextSeq position, optional identifiers to
 * look up and an optional option block. NextSeq has the same ulong type as the one
 * GetGroupMemberInfos returns.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace AlriRa.QCloud.TIM.Grouping
{
    public sealed class GetGroupMemberInfosParameter : System.StringifyObject
    {
        [JsonProperty("group_get_members_info_list_param_group_id")]
        public string GroupID { get; }

        [JsonProperty("group_get_members_info_list_param_next_seq")]
        public ulong NextSeq { get; set; }

        [JsonProperty("group_get_members_info_list_param_identifier_array")]
        public IEnumerable<string> Identifiers { get; set; }

        [JsonProperty("group_get_members_info_list_param_option")]
        public GetGroupMemberInfosOption Option { get; set; }


        /// <summary>
        /// Only GroupID is set: NextSeq starts at 0, and Identifiers and Option stay null. GroupID
        /// has no setter, so it is fixed once the object is built.
        /// </summary>
        public GetGroupMemberInfosParameter(string groupID) =>
            GroupID = groupID;

        public GetGroupMemberInfosParameter(string groupID, params string[] identifiers) :
            this(groupID) =>
            Identifiers = identifiers;


        /// <summary>
        /// Lets a bare group ID string stand in for the parameter. For example,
        /// GetGroupMemberInfosParameter p = "g1"; gives GroupID "g1" and nothing else.
        /// </summary>
        public static implicit operator
            GetGroupMemberInfosParameter(string value) =>
            new GetGroupMemberInfosParameter(value);
    }
}
