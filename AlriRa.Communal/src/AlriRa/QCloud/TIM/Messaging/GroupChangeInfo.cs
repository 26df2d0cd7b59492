/*
 * One changed group attribute inside a group tip: a key and a value under the
 * group_tips_group_change_info names, plus a change flag.
 */
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Messaging
{
    public sealed class GroupChangeInfo : KeyedValue
    {
        [JsonProperty("group_tips_group_change_info_key")]
        public override string Key
        {
            get => base.Key;
            protected set => base.Key = value;
        }

        [JsonProperty("group_tips_group_change_info_value")]
        public override string Value
        {
            get => base.Value;
            protected set => base.Value = value;
        }

        [JsonProperty("group_tips_group_change_info_flag")]
        public GroupChangeFlag Flag { get; private set; }


        /// <summary>
        /// Flag is not set here and has a private setter, so it keeps its default unless
        /// deserialization fills it.
        /// </summary>
        public GroupChangeInfo(string key, string value) :
            base(key, value)
        { }
    }
}
