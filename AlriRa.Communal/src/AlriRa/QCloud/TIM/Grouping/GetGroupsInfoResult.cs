/*
 * Maps the result code, the description and the group detail object onto
 * OperateResult<GroupDetailInfo>. The JSON constructor is private, so only deserialization creates
 * it.
 */
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Grouping
{
    public sealed class GetGroupsInfoResult :
        OperateResult<GroupDetailInfo>
    {
        [JsonConstructor]
        private GetGroupsInfoResult(
            [JsonProperty("get_groups_info_result_code")] int code,
            [JsonProperty("get_groups_info_result_desc")] string message,
            [JsonProperty("get_groups_info_result_info")] GroupDetailInfo data) :
            base(code, message, data)
        { }
    }
}
