/*
 * One member change inside a group tip: the member's identifier and a shut-up time kept as a raw
 * uint.
 */
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Messaging
{
    public sealed class MemberChangeInfo
    {
        [JsonProperty("group_tips_member_change_info_identifier")]
        public string Identifier { get; set; }

        [JsonProperty("group_tips_member_change_info_shutupTime")]
        public uint ShutupTime { get; set; }
    }
}
