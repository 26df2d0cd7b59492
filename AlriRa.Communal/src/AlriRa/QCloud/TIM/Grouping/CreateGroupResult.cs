/*
 * Holds a new group's ID, read from create_group_result_groupid; the private constructor means
 * only deserialization builds it.
 */
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Grouping
{
    public sealed class CreateGroupResult
    {
        public string ID { get; }


        [JsonConstructor]
        private CreateGroupResult([JsonProperty("create_group_result_groupid")] string id) =>
            ID = id;
    }
}
