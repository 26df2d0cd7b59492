/*
 * Carries the outcome of a signature check on one file: the result code, the checked path and,
 * when available, the signer and timestamp certificates. Both certificates default to null, so
 * consumers must test them before use, as Integrality does for Signer.
 */
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;

namespace System.Security.Cryptography
{
    /// <summary>
    /// 数字签名信息。
    /// </summary>
    [DebuggerDisplay("HResult: {HResult}, FileName: {FileName}")]
    public sealed class SignatureInfo
    {
        /// <summary>
        /// 获取一个值，标识操作的结果。
        /// </summary>
        public int HResult { get; }

        /// <summary>
        /// 获取通过数字签名验证的文件完整路径及名称。
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// 获取已签名作者的数字签名证书。
        /// </summary>
        public X509Certificate2 Signer { get; }

        /// <summary>
        /// 获取已签名时间戳服务器的数字签名证书。
        /// </summary>
        public X509Certificate2 TimeStamper { get; }

        internal SignatureInfo(int hResult, string fileName, X509Certificate2 signer = null, X509Certificate2 timeStamper = null)
        {
            HResult = hResult;
            FileName = fileName;

            Signer = signer;
            TimeStamper = timeStamper;
        }
    }
}
