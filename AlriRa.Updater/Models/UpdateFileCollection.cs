/*
 * Reads and writes the update manifest as XML with the root element UpdateFiles, holding one
 * element for each UpdateFile.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Serialization;

namespace AlriRa.Updater.Models
{
    [XmlRoot("UpdateFiles")]
    public sealed class UpdateFileCollection : Collection<UpdateFile>
    {
        public void Save(string fileName)
        {
            // XmlWriter.Create creates or overwrites the file, and Indent makes the output
            // readable.
            using var xmlWriter = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true });
            GetSerializer().Serialize(xmlWriter, this);
        }

        /// <summary>
        /// Returns null instead of throwing on any failure, so a missing file, malformed XML and a
        /// different root element all look the same to the caller.
        /// </summary>
        public static UpdateFileCollection? Load(string fileName)
        {
            try
            {
                using var xmlReader = XmlReader.Create(fileName);
                return GetSerializer().Deserialize(xmlReader) as UpdateFileCollection;
            }
            catch (Exception) { }
            return default;
        }

        private static XmlSerializer GetSerializer()
        {
            return new XmlSerializer(typeof(UpdateFileCollection));
        }
    }
}
