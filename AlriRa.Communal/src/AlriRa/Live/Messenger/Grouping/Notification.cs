/*
 * JSON message carrying a Policy flag set under "policy"; the parameterless constructor serves
 * deserialization.
 */
using Newtonsoft.Json;

namespace AlriRa.Live.Messenger.Grouping
{
    public sealed class Notification : StringifyObject
    {
        [JsonProperty("policy")]
        public Policy Policy { get; private set; }

        public Notification() { }
        public Notification(Policy policy) =>
            Policy = policy;
    }
}
