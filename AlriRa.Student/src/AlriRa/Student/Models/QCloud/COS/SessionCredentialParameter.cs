using System;
using System.Diagnostics;

using Newtonsoft.Json;

namespace AlriRa.Student.Models.QCloud.COS {
    /// <summary>
    /// Credential 会话的参数类。
    /// </summary>
    [DebuggerDisplay("ServiceName: {ServiceName}, FileType: {FileType} || FilePath: {FilePath}")]
    public sealed class SessionCredentialParameter {
        /// <summary>
        /// 获取服务名称。
        /// </summary>
        [JsonProperty("serviceName")]
        public string ServiceName { get; }

        /// <summary>
        /// 获取文件类型。
        /// </summary>
        [JsonProperty("fileType")]
        public string FileType { get; }

        /// <summary>
        /// 获取文件完整路径。
        /// </summary>
        [JsonProperty("filePath")]
        public string FilePath { get; }

        /// <summary>
        /// 实例化一个基于指定的文件完整路径的参数信息的类。
        /// </summary>
        /// <param name="filePath">指定的文件完整路径（不含域名前缀）。</param>
        /// <exception cref="ArgumentNullException"><paramref name="filePath"/> 为 <see langword="null"/>。</exception>
        public SessionCredentialParameter(string filePath) {
            // This constructor leaves ServiceName and FileType null. FilePath must not include the
            // domain prefix.
            FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
        }

        /// <summary>
        /// 实例化一个基于指定的服务名称和文件类型的参数信息的类。
        /// </summary>
        /// <param name="serviceName">指定的服务名称。</param>
        /// <param name="fileType">指定的文件类型，不含“.”。</param>
        /// <exception cref="ArgumentNullException"><paramref name="fileType"/> 为 <see langword="null"/>。</exception>
        public SessionCredentialParameter(string serviceName, string fileType) {
            // All leading dots are removed, so ".png", "..png" and "png" all become "png". An
            // empty string stays empty, and FilePath stays null.
            FileType = fileType?.TrimStart('.') ?? throw new ArgumentNullException(nameof(fileType));
            // serviceName is not checked, so it may be null.
            ServiceName = serviceName;
        }
    }
}
