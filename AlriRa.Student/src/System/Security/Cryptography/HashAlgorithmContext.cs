/*
 * Computes catalog-style file hashes through the Windows catalog admin API for one named hash
 * algorithm. The constructor acquires the admin context, every CalcHash call reuses it, and
 * disposing releases it, so CalcHash must not be called after disposal. Each hash comes back as an
 * uppercase hexadecimal string.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

using static PInvoke.WinTrust;

namespace System.Security.Cryptography
{
    /// <summary>
    /// 使用哈希算法密钥计算文件的哈希值。
    /// </summary>
    public sealed class HashAlgorithmContext : IDisposable
    {
        private readonly IntPtr phCatAdmin;

        public HashAlgorithmContext(string hashAlgorithm)
        {
            // The Win32Exception picks up the last error from the failed acquire and becomes the
            // inner exception.
            if (!CryptCATAdminAcquireContext2(out phCatAdmin, IntPtr.Zero, hashAlgorithm, IntPtr.Zero, 0))
            {
                throw new InvalidOperationException($"Unable to acquire hashAlgorithm({hashAlgorithm}) context.", new Win32Exception());
            }
        }

        public string CalcHash(string fileName)
        {
            // GENERIC_READ, FILE_SHARE_READ | FILE_SHARE_WRITE | FILE_SHARE_DELETE, OPEN_EXISTING, FILE_ATTRIBUTE_NORMAL
            IntPtr hFile = CreateFile(fileName, 0x80000000u, 7u, 0u, 3u, 0x80u, IntPtr.Zero);
            if (hFile == INVALID_HANDLE_VALUE)
            {
                throw new InvalidOperationException($"Unable to read file \"{fileName}\" to hash.", new Win32Exception());
            }

            try
            {
                // The first call passes no buffer and only reports the hash size in bytes. The
                // second call fills a buffer of that size.
                if (!CryptCATAdminCalcHashFromFileHandle2(phCatAdmin, hFile, out var size, IntPtr.Zero, 0))
                {
                    throw new InvalidOperationException($"Unable to create file \"{fileName}\" hash.", new Win32Exception());
                }

                IntPtr pbHash = Marshal.AllocHGlobal(size);

                if (!CryptCATAdminCalcHashFromFileHandle2(phCatAdmin, hFile, out size, pbHash, 0))
                {
                    throw new InvalidOperationException($"Unable to create file \"{fileName}\" hash.", new Win32Exception());
                }

                try
                {
                    var raw = new byte[size];

                    Marshal.Copy(pbHash, raw, 0, size);

                    return GetHexString(raw);
                }
                finally
                {
                    Marshal.FreeHGlobal(pbHash);
                }
            }
            finally
            {
                // The file handle is closed on every path, including when hashing throws.
                CloseHandle(hFile);
            }
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte, so the bytes 0x0A and 0xFF become "0AFF".
        /// </summary>
        private static string GetHexString(byte[] rawData)
        {
            int length = rawData.Length;

            var builder = new StringBuilder(length * 2);

            for (int i = 0; i < length; i++)
                builder.Append($"{rawData[i]:X2}");

            return builder.ToString();
        }

        void IDisposable.Dispose()
        {
            CryptCATAdminReleaseContext(phCatAdmin, 0);

            GC.SuppressFinalize(this);
        }
    }
}
