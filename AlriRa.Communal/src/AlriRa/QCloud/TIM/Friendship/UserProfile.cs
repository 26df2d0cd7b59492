/*
 * Read-only model of one user's profile deserialised from JSON. Newtonsoft builds it through the
 * private constructor, then fills the remaining properties through their private setters.
 */
using AlriRa.QCloud.TIM;
using AlriRa.QCloud.TIM.Converters;
using AlriRa.QCloud.TIM.Friendship;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Friendship
{
    [DebuggerDisplay("NickName: {NickName}, Gender: {Gender}, AddPermission: {AddPermission}, Role: {Role}")]
    public sealed class UserProfile
    {
        [JsonProperty("user_profile_identifier")]
        public string Identifier { get; private set; }

        [JsonProperty("user_profile_nick_name")]
        public string NickName { get; private set; }

        [JsonProperty("user_profile_gender")]
        public GenderType Gender { get; private set; }

        [JsonProperty("user_profile_face_url")]
        public string FaceUrl { get; private set; }

        [JsonProperty("user_profile_self_signature")]
        public string SelfSignature { get; private set; }

        [JsonProperty("user_profile_add_permission")]
        public ProfileAddPermission AddPermission { get; private set; }

        [JsonProperty("user_profile_location")]
        public string Location { get; private set; }

        /// <summary>
        /// Language, Birthday, Level and Role are kept as the raw unsigned numbers from the
        /// payload, with no conversion here.
        /// </summary>
        [JsonProperty("user_profile_language")]
        public uint Language { get; private set; }

        [JsonProperty("user_profile_birthday")]
        public uint Birthday { get; private set; }

        [JsonProperty("user_profile_level")]
        public uint Level { get; private set; }

        [JsonProperty("user_profile_role")]
        public uint Role { get; private set; }

        /// <summary>
        /// Entries use the user-profile key/value names declared on CustomUserProfileInfo.
        /// </summary>
        [JsonProperty("user_profile_custom_string_array")]
        public ReadOnlyCollection<CustomUserProfileInfo> CustomInfos { get; private set; }

        /// <summary>
        /// The custom array is taken through the constructor so that a missing or null array
        /// becomes an empty collection. Callers can then enumerate CustomInfos without a null
        /// check.
        /// </summary>
        [JsonConstructor]
        private UserProfile([JsonProperty("user_profile_custom_string_array")] ReadOnlyCollection<CustomUserProfileInfo> customInfos)
        {
            CustomInfos = customInfos ?? ReadOnlyCollection.Empty<CustomUserProfileInfo>();
        }
    }
}
