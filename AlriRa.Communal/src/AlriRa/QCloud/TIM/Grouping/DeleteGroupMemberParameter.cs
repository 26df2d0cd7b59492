/*
 * Names a group and the member identifiers to remove from it, with optional user data, under the
 * delete-member JSON keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace AlriRa.QCloud.TIM.Grouping
{
    public sealed class DeleteGroupMemberParameter : System.StringifyObject
    {
        [JsonProperty("group_delete_member_param_group_id")]
        public string ID { get; set; }

        [JsonProperty("group_delete_member_param_user_data")]
        public string UserData { get; set; }

        [JsonProperty("group_delete_member_param_identifier_array")]
        public IEnumerable<string> Identifiers { get; set; }


        public DeleteGroupMemberParameter(string id, params string[] identifiers)
        {
            ID = id;
            Identifiers = identifiers;
        }

        /// <summary>
        /// Identifiers here is a plain array, not params. So new DeleteGroupMemberParameter("g",
        /// "a", "b") binds to the other constructor and treats "a" as an identifier; UserData is
        /// set only when an explicit array is passed.
        /// </summary>
        public DeleteGroupMemberParameter(string id, string userData, string[] identifiers)
        {
            ID = id;
            UserData = userData;
            Identifiers = identifiers;
        }
    }
}
