/*
 * Describes one downloadable file in an update manifest, with its size, download URL, local path,
 * SHA256 string and version. Every value is serialized as an XML attribute.
 */
using System.Xml.Serialization;

namespace AlriRa.Updater.Models
{
    [System.Diagnostics.DebuggerDisplay("Size: {Size}, Version: {Version, nq}, SHA256: {SHA256, nq}, Path: {Path}, Url: {Url}")]
    public sealed class UpdateFile
    {
        [XmlAttribute]
        public long Size { get; set; }

        [XmlAttribute]
        public string? Url { get; set; }

        [XmlAttribute]
        public string? Path { get; set; }

        [XmlAttribute]
        public string? SHA256 { get; set; }

        [XmlAttribute]
        public string? Version { get; set; }

        /// <summary>
        /// XmlSerializer requires a public parameterless constructor to deserialize.
        /// </summary>
        public UpdateFile()
        {
        }

        public UpdateFile(long size, string? url, string? path, string? sha256, string? version)
        {
            Size = size;
            Url = url;
            Path = path;
            SHA256 = sha256;
            Version = version;
        }
    }
}
