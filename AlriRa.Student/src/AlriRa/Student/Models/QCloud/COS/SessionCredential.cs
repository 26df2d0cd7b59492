/*
 * Turns the JSON "filePath" value into one object key for the base credential: it takes the first
 * non-empty comma-separated part and strips an "extension:" prefix when present.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

using AlriRa.QCloud.COS;

using Newtonsoft.Json;

namespace AlriRa.Student.Models.QCloud.COS {
    sealed class SessionCredential : KeyedSessionCredential {
        [JsonConstructor]
        private SessionCredential([JsonProperty("filePath")]string filePath) : base(Extract(filePath)) {
        }

        private static string Extract(string filePath) {
            if (!string.IsNullOrEmpty(filePath)) {
                var part = filePath.Split(',', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();

                if (!string.IsNullOrEmpty(part)) {
                    // Example: "pdf:docs/a.pdf" matches with Extension "pdf" and Key "docs/a.pdf".
                    // A part without that shape is used as it stands, and null, empty or all-comma
                    // input throws.
                    var match = Regex.Match(part, @"(?<Extension>.+):(?<Key>.+\.\k<Extension>)");
                    return match is not { Success: true } ? part : match.Groups["Key"].Value;
                }
            }
            throw new ArgumentException($"无法从“{filePath}”中解析有效的 Key。", nameof(filePath));
        }
    }
}
