using Newtonsoft.Json;

namespace AlriRa.Teacher.Models
{
    /// <summary>
    /// 学科
    /// </summary>
    public sealed class Subject
    {
        /// <summary>
        /// 学科ID
        /// </summary>
        [JsonProperty("id")]
        public int ID { get; private set; }

        /// <summary>
        /// 学科名称
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; private set; }
    }
}
