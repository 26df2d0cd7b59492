/*
 * String helpers for UTF-8 MD5 and Base64, hex parsing, and choosing a file name not yet taken on
 * disk. GetUniqueFileName uses the path regex to find a trailing " (n)" counter and raises it
 * until no file exists. When the name has no counter, it adds " (1)" and calls itself again.
 */
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace System
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class StringExtensions
    {
        public static string GetMD5Hash(this string s)
        {
            using var md5 = MD5.Create();
            return md5.ComputeHash(Encoding.UTF8.GetBytes(s)).ToHexString();
        }

        public static byte[] FromHexString(this string s, Globalization.NumberStyles style = Globalization.NumberStyles.HexNumber, IFormatProvider provider = null)
        {
            if (s == null) throw new ArgumentNullException(nameof(s));
            // Each byte takes two characters, so an odd trailing character is ignored; "ABC"
            // yields the single byte 0xAB.
            var length = s.Length / 2;
            var result = new byte[length];
            ReadOnlySpan<char> sp = s;
            for (int i = 0; i < length; i++)
            {
                result[i] = byte.Parse(sp.Slice(i * 2, 2), style, provider);
            }
            return result;
        }

        /// <summary>
        /// Matches a rooted path whose file name ends in " (digits)" before a single extension,
        /// capturing folder, name, number and extension.
        /// </summary>
        private static readonly Regex regex = new Regex(@"^(?<Path>(?:[a-zA-Z]:)?\\(?:[^\\\?\/\*\|<>:""]+\\)*)(?<Name>[^\\\?\/\*\|<>:""]+?) \((?<Number>\d*)\)\.(?<Extension>[^.\\\?\/\*\|<>:""]+)$", RegexOptions.Compiled);

        public static string GetUniqueFileName(this string sourceFileName)
        {
            if (!File.Exists(sourceFileName)) return sourceFileName;
            string next = regex.Replace(sourceFileName, match =>
            {
                var groups = match.Groups;
                string filename = groups[0].Value;
                _ = int.TryParse(groups["Number"].Value, out int number);
                // For example, if C:\d\a (1).txt and a (2).txt exist, the number starts at 1. The
                // loop tries a (1), which is taken, then a (2), also taken, and returns C:\d\a
                // (3).txt.
                while (File.Exists(filename))
                {
                    filename = $"{groups["Path"].Value}{groups["Name"].Value} ({number++}).{groups["Extension"].Value}";
                }
                return filename;
            });
            if (!string.Equals(sourceFileName, next, StringComparison.OrdinalIgnoreCase))
                return next;
            return GetUniqueFileName(Path.Combine(Path.GetDirectoryName(sourceFileName), $"{Path.GetFileNameWithoutExtension(sourceFileName)} (1){Path.GetExtension(sourceFileName)}"));
        }

        public static string ToBase64String(this string s, Base64FormattingOptions options = Base64FormattingOptions.None)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(s), options);
        }
    }
}
