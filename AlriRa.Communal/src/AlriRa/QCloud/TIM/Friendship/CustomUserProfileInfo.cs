/*
 * Same key/value pair as the friend variant but under the user-profile JSON names, which is the
 * form used inside UserProfile's custom array.
 */
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Friendship
{
    public sealed class CustomUserProfileInfo : KeyedValue
    {
        [JsonProperty("user_profile_custom_string_info_key")]
        public override string Key
        {
            get => base.Key;
            protected set => base.Key = value;
        }

        [JsonProperty("user_profile_custom_string_info_value")]
        public override string Value
        {
            get => base.Value;
            protected set => base.Value = value;
        }

        public CustomUserProfileInfo(string key, string value)
            : base(key, value)
        {
        }
    }
}
