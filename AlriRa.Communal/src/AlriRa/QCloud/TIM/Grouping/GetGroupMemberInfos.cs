/*
 * The result of a member-list query: a next-sequence value plus the returned member entries, built
 * only by deserialization.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Grouping
{
    public sealed class GetGroupMemberInfos
    {
        public ulong NextSeq { get; }

        public ReadOnlyCollection<GroupMemberInfo> MemeberInfos { get; }


        [JsonConstructor]
        private GetGroupMemberInfos(
            [JsonProperty("group_get_memeber_info_list_result_next_seq")] ulong nextSeq,
            [JsonProperty("group_get_memeber_info_list_result_info_array")] ReadOnlyCollection<GroupMemberInfo> memeberInfos)
        {
            NextSeq = nextSeq;
            // A missing or null info array is replaced by
            // ReadOnlyCollection.Empty<GroupMemberInfo>() instead of being left as null.
            MemeberInfos = memeberInfos ?? ReadOnlyCollection.Empty<GroupMemberInfo>();
        }
    }
}
