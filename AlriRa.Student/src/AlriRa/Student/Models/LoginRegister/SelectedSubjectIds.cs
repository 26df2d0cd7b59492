/*
 * An immutable request body of subject tag ids.
 */
using System.Collections.Generic;
using System.Linq;

namespace AlriRa.Models.LoginRegister {
    /// <summary>
    /// 设置关注学科的请求体。
    /// </summary>
    public sealed class SelectedSubjectIds {
        [Newtonsoft.Json.JsonProperty("tags")]
        public string[] Tags { get; }

        /// <summary>
        /// ToArray copies the ids once, so later changes to the source sequence do not reach Tags.
        /// </summary>
        public SelectedSubjectIds(IEnumerable<string> tags) => Tags = tags.ToArray();
    }
}
