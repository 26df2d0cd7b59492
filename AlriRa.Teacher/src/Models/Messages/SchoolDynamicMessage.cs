/*
 * Declares a sealed message type over MessageBase with a SchoolDynamicMessageInfo payload. The
 * payload adds a publicly settable OtherTeacherName and Free to the shared payload fields, and
 * gives Type its own JSON mapping.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace AlriRa.Teacher.Models.Messages
{
    public sealed class SchoolDynamicMessage : MessageBase<SchoolDynamicMessageInfo>
    {
    }

    public class SchoolDynamicMessageInfo : MessageInfoBase
    {
        [JsonProperty("type")]
        public override string Type { get; protected set; }

        [JsonProperty("otherTeacherName"), SuppressMessage("", "IDE0060:删除未使用的参数", Justification = "<挂起>")]
        public string OtherTeacherName { get; set; }
        [JsonProperty("free")]
        public string Free { get; set; }
    }
}
