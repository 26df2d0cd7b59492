/*
 * Newtonsoft.Json maps the camelCase keys through JsonProperty, and DebuggerDisplay shows the ID,
 * name and Type while debugging. Type stays an int, so unknown values arrive unchanged.
 */
using System.Diagnostics;
using Newtonsoft.Json;

namespace AlriRa.Teacher.Models.Teaching
{
    /// <summary>
    /// 课节信息：Web 页面打开授课窗口时传来。
    /// </summary>
    [DebuggerDisplay("LessonID: {LessonID}, LessonName: {LessonName}, Type: {Type}")]
    public sealed class LessonInfo
    {
        [JsonProperty("lessonId")]
        public string LessonID { get; set; }

        [JsonProperty("lessonName")]
        public string LessonName { get; set; }

        [JsonProperty("schoolId")]
        public string SchoolId { get; set; }

        /// <summary>
        /// <see cref="TeachingRole"/> 的值；-1 表示数据异常。
        /// </summary>
        [JsonProperty("type")]
        public int Type { get; set; }
    }
}
