/*
 * Request parameters for fetching user profiles: which identifiers to look up and whether to force
 * an update, serialised under the TIM JSON names.
 */
using AlriRa.QCloud.TIM.Friendship;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Friendship
{
    public sealed class GetUserProfilesParameter : StringifyObject
    {
        [JsonProperty("friendship_getprofilelist_param_force_update")]
        public bool ForceUpdate { get; }

        [JsonProperty("friendship_getprofilelist_param_identifier_array")]
        public IEnumerable<string> Identifiers { get; }

        public GetUserProfilesParameter(params string[] identifiers)
        {
            ForceUpdate = false;
            Identifiers = identifiers;
        }

        public GetUserProfilesParameter(bool forceUpdate = false, params string[] identifiers)
        {
            ForceUpdate = forceUpdate;
            Identifiers = identifiers;
        }

        /// <summary>
        /// Lets a single identifier string stand in for the parameter, e.g. "id1" becomes a
        /// one-element list with ForceUpdate false.
        /// </summary>
        public static implicit operator GetUserProfilesParameter(string identifier) => new GetUserProfilesParameter(new string[] { identifier });
    }
}
