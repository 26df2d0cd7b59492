/*
 * Holds the followed subjects' tag ids as a plain list.
 */
using System.Collections.Generic;

namespace AlriRa.Student.Models.PersonalCenter {
    /// <summary>
    /// 已关注的学科。
    /// </summary>
    public sealed class SubjectInfo {
        public List<string> TagIds { get; set; }
    }
}
