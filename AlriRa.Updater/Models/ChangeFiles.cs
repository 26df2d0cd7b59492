/*
 * Describes a pending set of file system changes that is read from pcks/changefiles.json under the
 * application's base directory. LoadChangeFiles deserializes the JSON into the lists of
 * directories and files to add, delete, execute or move. CompleteChange deletes the JSON file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace AlriRa.Updater.Models
{
    public class ChangeFiles
    {
        private const string changeFiles = "changefiles.json";

        /// <summary>
        /// With no data contract attributes, the serializer maps these public property names
        /// directly to JSON keys.
        /// </summary>
        public List<string>? AddDirectories { get; set; }

        public List<string>? AddFiles { get; set; }

        public List<string>? DeleteDirectories { get; set; }

        public List<string>? DeleteFiles { get; set; }

        public List<string>? ExecuteFiles { get; set; }

        public List<MoveFile>? MoveFiles { get; set; }

        public static ChangeFiles? LoadChangeFiles()
        {
            var fileInfo = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pcks", changeFiles));
            if (!fileInfo.Exists)
            {
                // A missing file means no changes are pending, and callers get null.
                return default;
            }

            using var sr = fileInfo.OpenText();
            var info = sr.ReadToEnd();
            // The text is encoded back into UTF-8 bytes because DataContractJsonSerializer reads
            // from a stream.
            using var ms = new MemoryStream(Encoding.UTF8.GetBytes(info));

            var obj = new DataContractJsonSerializer(typeof(ChangeFiles)).ReadObject(ms);
            return (ChangeFiles?)obj;
        }

        public static void CompleteChange()
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pcks", changeFiles));
        }
    }
}
