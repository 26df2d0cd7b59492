/*
 * Reads the signer and timestamp certificates from the provider data that a WinVerifyTrust call
 * left behind in its state handle. When there is no provider data or no signer, the result carries
 * only the status code and the file name.
 */
using static PInvoke.WinTrust;

namespace System.Security.Cryptography
{
    public static partial class Signing
    {
        /// <summary>
        /// 从 WinVerifyTrust 的状态数据读取签名者和时间戳的证书。
        /// </summary>
        /// <remarks>
        /// 自签名的目录文件校验结果为不受信任的根证书，但签名者仍可读取，由调用者比较其指纹。
        /// </remarks>
        /// <param name="fileName">已校验的文件。</param>
        /// <param name="hResult">WinVerifyTrust 的结果。</param>
        /// <param name="hWVTStateData">WinVerifyTrust 的状态数据。</param>
        private static SignatureInfo GetSignature(string fileName, int hResult, ref IntPtr hWVTStateData)
        {
            var pProvData = hWVTStateData == IntPtr.Zero ? IntPtr.Zero : WTHelperProvDataFromStateData(hWVTStateData);
            if (pProvData == IntPtr.Zero) return new SignatureInfo(hResult, fileName);

            var pSigner = WTHelperGetProvSignerFromChain(pProvData, 0, false, 0);
            if (pSigner == IntPtr.Zero) return new SignatureInfo(hResult, fileName);

            // The first counter-signer of signer 0 is taken as the timestamp; if there is none,
            // the timestamp certificate is null.
            var pTimeStamper = WTHelperGetProvSignerFromChain(pProvData, 0, true, 0);

            return new SignatureInfo(hResult, fileName, GetCertificate(pSigner), pTimeStamper == IntPtr.Zero ? null : GetCertificate(pTimeStamper));
        }
    }
}
