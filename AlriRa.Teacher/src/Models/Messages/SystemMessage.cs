/*
 * Declares the sealed system message over MessageBase and its payload. The payload adds a review
 * flag, a reason and a remark to the shared payload fields, each settable only within the class or
 * by deserialization.
 */
using System.Diagnostics.CodeAnalysis;
using AlriRa.Teacher.Entity;
using Newtonsoft.Json;

namespace AlriRa.Teacher.Models.Messages
{
    public sealed class SystemMessage : MessageBase<SystemMessageInfo>
    {
    }

    public class SystemMessageInfo : MessageInfoBase
    {
        [JsonProperty("type")]
        public override string Type { get; protected set; }

        /// <summary>
        /// These hide the base SchoolId and SchoolName with read-only versions under the same JSON
        /// names. Through a MessageInfoBase reference, the base properties are read instead.
        /// </summary>
        [JsonProperty("schoolId"), SuppressMessage("", "IDE0060:删除未使用的参数", Justification = "<挂起>")]
        public string SchoolId { get; private set; }
        [JsonProperty("schoolName"), SuppressMessage("Style", "IDE0060:删除未使用的参数", Justification = "<挂起>")]
        public string SchoolName { get; private set; }
        [JsonProperty("teacherId"), SuppressMessage("Style", "IDE0060:删除未使用的参数", Justification = "<挂起>")]
        public string TeacherId { get; private set; }

        /// <summary>
        /// Review stays false when the payload does not set it.
        /// </summary>
        [JsonProperty("review")]
        public bool Review { get; private set; }

        [JsonProperty("reason"), SuppressMessage("Style", "IDE0060:删除未使用的参数", Justification = "<挂起>")]
        public string Reason { get; private set; }
        [JsonProperty("remark")]
        public string Remark { get; private set; }
    }
}
