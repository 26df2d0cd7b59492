/*
 * A group member custom field as a key/value pair. It differs from CustomGroupInfo only in its
 * JSON key names, and storage stays in KeyedValue.
 */
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Grouping
{
    public sealed class CustomGroupMemberInfo : KeyedValue
    {
        [JsonProperty("group_member_info_custom_string_info_key")]
        public override string Key
        {
            get => base.Key;
            protected set => base.Key = value;
        }

        [JsonProperty("group_member_info_custom_string_info_value")]
        public override string Value
        {
            get => base.Value;
            protected set => base.Value = value;
        }


        public CustomGroupMemberInfo(string key, string value) :
            base(key, value)
        { }
    }
}
