using System.Diagnostics;
using Newtonsoft.Json;

namespace AlriRa.Teacher.Models
{
    /// <summary>
    /// 学校信息
    /// </summary>
    [DebuggerDisplay("ID: {" + nameof(SchoolInfo.ID) + "}, Name: {" + nameof(SchoolInfo.Name) + "}")]
    public sealed class SchoolInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        [JsonProperty("id")]
        public string ID { get; private set; }

        /// <summary>
        /// 学校名称
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; private set; }
    }
}
