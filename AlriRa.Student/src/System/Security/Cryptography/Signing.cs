/*
 * Checks a file's signature with WinVerifyTrustEx and pulls certificates out of the trust provider
 * data.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

using static PInvoke.WinTrust;

namespace System.Security.Cryptography
{
    public static partial class Signing
    {
        public unsafe static SignatureInfo GetSignature(string fileName)
        {
            var data = stackalloc WinTrustData[1];
            var fileInfo = stackalloc FileInfo[1];

            data->cbStruct = sizeof(WinTrustData);
            data->pData = fileInfo;

            // No UI is shown and revocation is not checked, so verification needs no user input
            // and no online revocation lookup.
            data->dwUIChoice = UIChoice.None;
            data->dwUIContext = UIContext.Execute;
            data->dwProvFlags = ProviderFlags.None;
            data->dwUnionChoice = UnionChoice.File;
            data->dwStateAction = StateAction.Verify;
            data->fdwRevocationChecks = RevocationChecks.None;

            fileInfo->cbStruct = sizeof(FileInfo);
            fileInfo->pcwszFilePath = Marshal.StringToHGlobalUni(fileName);
            try
            {
                // The verify call's result code and the state handle it filled in are passed on to
                // build the SignatureInfo.
                return GetSignature(fileName, WinVerifyTrustEx(IntPtr.Zero, ACTION_GENERIC_VERIFY_V2, data), ref data->hWVTStateData);
            }
            finally
            {
                // Switching to Close and calling again releases the state data kept by the verify
                // call. The path string is freed only after that.
                data->dwStateAction = StateAction.Close;
                WinVerifyTrustEx(IntPtr.Zero, ACTION_GENERIC_VERIFY_V2, data);
                Marshal.FreeHGlobal(fileInfo->pcwszFilePath);
            }
        }

        private static X509Certificate2 GetCertificate(IntPtr pSigner)
        {
            // Index 0 of the provider chain is the signing certificate. A missing one yields null
            // instead of an exception.
            var pCertContext = WTHelperGetProvCertFromChain(pSigner, 0);

            if (pCertContext == IntPtr.Zero) return null;

            var cert = Marshal.PtrToStructure<CRYPT_PROVIDER_CERT>(pCertContext);

            return new X509Certificate2(cert.pCert);
        }
    }
}
