/*
 * Byte array helpers for an index-keyed XOR, hex text with an optional separator, and Base64; each
 * returns new data and leaves the input array unchanged.
 */
using System.ComponentModel;
using System.Text;

namespace System
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// Bytes from offset on are XORed with (index + length) mod 256, and earlier bytes are
        /// copied as they are. For length 3 and offset 0 the keys are 3, 4 and 5. The key depends
        /// only on index and length, so a second call with the same offset restores the input.
        /// </summary>
        public static byte[] XOR(this byte[] rawData, int offset = 0)
        {
            if (rawData == null) throw new ArgumentNullException(nameof(rawData));
            int length = rawData.Length;
            byte[] result = new byte[length];
            if (offset != 0)
            {
                // An offset beyond the array length, or a negative one, makes BlockCopy throw.
                Buffer.BlockCopy(rawData, 0, result, 0, offset);
            }
            for (int i = offset; i < length; i++)
            {
                result[i] = (byte)(rawData[i] ^ ((i + length) % 256));
            }
            return result;
        }

        public static string ToHexString(this byte[] rawData, string separator = null)
        {
            if (rawData == null) throw new ArgumentNullException(nameof(rawData));
            if (string.IsNullOrEmpty(separator))
            {
                StringBuilder builder = new StringBuilder(rawData.Length * 2);
                foreach (var b in rawData)
                {
                    builder.Append(b.ToString("X2", Globalization.CultureInfo.InvariantCulture));
                }
                return builder.ToString();
            }
            else
            {
                StringBuilder builder = new StringBuilder(rawData.Length * (2 + separator.Length));
                foreach (var b in rawData)
                {
                    builder.AppendFormat(Globalization.CultureInfo.InvariantCulture, "{0:X2}{1}", b, separator);
                }
                // The trailing separator is cut off. An empty array gives an empty string.
                if (builder.Length == 0) return string.Empty;
                // With separator "-", the bytes {0x0A, 0xFF} build "0A-FF-" and "0A-FF" is
                // returned.
                return builder.ToString(0, builder.Length - separator.Length);
            }
        }

        public static string ToBase64String(this byte[] rawData, Base64FormattingOptions options = Base64FormattingOptions.None)
        {
            return Convert.ToBase64String(rawData, options);
        }
    }
}
