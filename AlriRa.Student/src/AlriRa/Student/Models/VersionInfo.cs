using System;
using System.Diagnostics;

using Newtonsoft.Json;

namespace AlriRa.Student.Models {
    /// <summary>
    /// 版本信息类。
    /// </summary>
    [DebuggerDisplay("Version: {Version}, Revision: {Revision}")]
    public sealed class VersionInfo {
        /// <summary>
        /// 获取表示空版本信息的实例。
        /// </summary>
        public static VersionInfo Empty { get; } = new VersionInfo();

        /// <summary>
        /// 用于序列化的构造函数。
        /// </summary>
        [JsonConstructor]
        private VersionInfo() {
        }

        /// <summary>
        /// 获取版本号码。
        /// </summary>
        [JsonProperty("name")]
        public string Version {
            // Only Json.NET sets this, from "name". It stays null on Empty and on a payload that
            // lacks "name".
            get; private set;
        }

        /// <summary>
        /// 获取修订版本号码。
        /// </summary>
        [JsonProperty("no")]
        public int Revision {
            // A missing "no" leaves 0. IsEmpty compares references, so a parsed instance with
            // every field at its default still is not Empty.
            get; private set;
        }

        /// <summary>
        /// 如果当前实例为 <see cref="Empty"/>，返回 true；否则，返回 false。
        /// </summary>
        public bool IsEmpty => (Object)this == Empty;
    }
}
