/*
 * Declares the sealed student-status message over MessageBase and its sealed payload, which adds
 * the student's ID, name and a remark to the shared payload fields. All three have private
 * setters, so they are filled only from the studentId, studentName and remark keys during
 * deserialization.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace AlriRa.Teacher.Models.Messages
{
    public sealed class StudentStatusMessage : MessageBase<StudentStatusMessageInfo>
    {
    }

    public sealed class StudentStatusMessageInfo : MessageInfoBase
    {
        [JsonProperty("type")]
        public override string Type { get; protected set; }

        [JsonProperty("studentId"), SuppressMessage("Style", "IDE0060:删除未使用的参数", Justification = "Used by Json deserialization.")]
        public string StudentID { get; private set; }
        [JsonProperty("studentName"), SuppressMessage("Style", "IDE0060:删除未使用的参数", Justification = "<挂起>")]
        public string StudentName { get; private set; }
        [JsonProperty("remark"), SuppressMessage("Style", "IDE0060:删除未使用的参数", Justification = "Used by Json deserialization.")]
        public string Remark { get; private set; }
    }
}
