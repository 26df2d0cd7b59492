// Stand-in for the PInvoke Win32 wrapper packages: the WinTrust, catalog (mscat) and
// kernel32 calls that the code reaches through `using static PInvoke.WinTrust`. Layouts and
// values follow the Win32 headers wintrust.h, mscat.h, wincrypt.h and fileapi.h.
using System.Runtime.InteropServices;

namespace PInvoke
{
    public static unsafe class WinTrust
    {
        /// <summary>WINTRUST_ACTION_GENERIC_VERIFY_V2: verify a file's Authenticode signature.</summary>
        public static readonly Guid ACTION_GENERIC_VERIFY_V2 = new("00AAC56B-CD44-11D0-8CC2-00C04FC295EE");

        /// <summary>INVALID_HANDLE_VALUE, what CreateFile returns on failure.</summary>
        public static readonly IntPtr INVALID_HANDLE_VALUE = new(-1);

        /// <summary>WINTRUST_DATA.dwUIChoice (WTD_UI_*).</summary>
        public enum UIChoice : int
        {
            None = 2, // WTD_UI_NONE
        }

        /// <summary>WINTRUST_DATA.dwUIContext (WTD_UICONTEXT_*).</summary>
        public enum UIContext : int
        {
            Execute = 0, // WTD_UICONTEXT_EXECUTE
        }

        /// <summary>WINTRUST_DATA.dwProvFlags (WTD_* provider flags).</summary>
        [Flags]
        public enum ProviderFlags : int
        {
            None = 0,
        }

        /// <summary>WINTRUST_DATA.dwUnionChoice (WTD_CHOICE_*).</summary>
        public enum UnionChoice : int
        {
            File = 1, // WTD_CHOICE_FILE
        }

        /// <summary>WINTRUST_DATA.dwStateAction (WTD_STATEACTION_*).</summary>
        public enum StateAction : int
        {
            Verify = 1, // WTD_STATEACTION_VERIFY
            Close = 2,  // WTD_STATEACTION_CLOSE
        }

        /// <summary>WINTRUST_DATA.fdwRevocationChecks (WTD_REVOKE_*).</summary>
        public enum RevocationChecks : int
        {
            None = 0, // WTD_REVOKE_NONE
        }

        /// <summary>WINTRUST_DATA. pData is the union (pFile, pCatalog, ...) chosen by dwUnionChoice.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct WinTrustData
        {
            public int cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public UIChoice dwUIChoice;
            public RevocationChecks fdwRevocationChecks;
            public UnionChoice dwUnionChoice;
            public void* pData;
            public StateAction dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public ProviderFlags dwProvFlags;
            public UIContext dwUIContext;
            public IntPtr pSignatureSettings;
        }

        /// <summary>WINTRUST_FILE_INFO.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct FileInfo
        {
            public int cbStruct;
            public IntPtr pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        /// <summary>CRYPT_PROVIDER_CERT.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CRYPT_PROVIDER_CERT
        {
            public int cbStruct;
            public IntPtr pCert;
            [MarshalAs(UnmanagedType.Bool)] public bool fCommercial;
            [MarshalAs(UnmanagedType.Bool)] public bool fTrustedRoot;
            [MarshalAs(UnmanagedType.Bool)] public bool fSelfSigned;
            [MarshalAs(UnmanagedType.Bool)] public bool fTestCert;
            public int dwRevokedReason;
            public int dwConfidence;
            public int dwError;
            public IntPtr pTrustListContext;
            [MarshalAs(UnmanagedType.Bool)] public bool fTrustListSignerCert;
            public IntPtr pCtlContext;
            public int dwCtlError;
            [MarshalAs(UnmanagedType.Bool)] public bool fIsCyclic;
            public IntPtr pChainElement;
        }

        /// <summary>CRYPTCATSTORE.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CRYPTCATSTORE
        {
            public int cbStruct;
            public int dwPublicVersion;
            [MarshalAs(UnmanagedType.LPWStr)] public string pwszP7File;
            public IntPtr hProv;
            public int dwEncodingType;
            public int fdwStoreFlags;
            public IntPtr hReserved;
            public IntPtr hAttrs;
            public IntPtr hCryptMsg;
            public IntPtr hSorted;
        }

        /// <summary>CRYPTCATATTRIBUTE.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CRYPTCATATTRIBUTE
        {
            public int cbStruct;
            [MarshalAs(UnmanagedType.LPWStr)] public string pwszReferenceTag;
            public int dwAttrTypeAndAction;
            public int cbValue;
            public IntPtr pbValue;
            public int dwReserved;
        }

        /// <summary>CRYPTCATMEMBER. With &lt;HASH&gt; entries in the definition file, pwszReferenceTag is the member's hash.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CRYPTCATMEMBER
        {
            public int cbStruct;
            [MarshalAs(UnmanagedType.LPWStr)] public string pwszReferenceTag;
            [MarshalAs(UnmanagedType.LPWStr)] public string pwszFileName;
            public Guid gSubjectType;
            public int fdwMemberFlags;
            public IntPtr pIndirectData;
            public int dwCertVersion;
            public int dwReserved;
            public IntPtr hReserved;
            public int sEncodedIndirectData_cbData;
            public IntPtr sEncodedIndirectData_pbData;
            public int sEncodedMemberInfo_cbData;
            public IntPtr sEncodedMemberInfo_pbData;
        }

        /// <summary>CryptCATOpen's fdwOpenFlags: open an existing catalog.</summary>
        public const int CRYPTCAT_OPEN_EXISTING = 0x00000004;

        /// <summary>PFN_CDF_PARSE_ERROR_CALLBACK: reports a line of a catalog definition file that failed to parse.</summary>
        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Unicode)]
        public delegate void PFN_CDF_PARSE_ERROR_CALLBACK(int dwErrorArea, int dwLocalError, [MarshalAs(UnmanagedType.LPWStr)] string pwszLine);

        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = true)]
        public static extern int WinVerifyTrustEx(IntPtr hwnd, in Guid pgActionID, WinTrustData* pWinTrustData);

        /// <summary>Returns a CRYPT_PROVIDER_CERT* of the signer's chain, or IntPtr.Zero.</summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr WTHelperGetProvCertFromChain(IntPtr pSgnr, int idxCert);

        /// <summary>Returns the CRYPTCATSTORE* of an open catalog handle.</summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr CryptCATStoreFromHandle(IntPtr hCatalog);

        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CryptCATAdminAcquireContext2(out IntPtr phCatAdmin, IntPtr pgSubsystem, string pwszHashAlgorithm, IntPtr pStrongHashPolicy, int dwFlags);

        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CryptCATAdminReleaseContext(IntPtr hCatAdmin, int dwFlags);

        /// <summary>
        /// pcbHash is in/out: it carries the buffer size in and the hash size out. Call first with
        /// pbHash IntPtr.Zero to learn the size. The hash algorithm is hCatAdmin's.
        /// </summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CryptCATAdminCalcHashFromFileHandle2(IntPtr hCatAdmin, IntPtr hFile, out int pcbHash, IntPtr pbHash, int dwFlags);

        /// <summary>Returns the catalog handle, or INVALID_HANDLE_VALUE.</summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CryptCATOpen(string pwszFileName, int fdwOpenFlags, IntPtr hProv, int dwPublicVersion, int dwEncodingType);

        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CryptCATClose(IntPtr hCatalog);

        /// <summary>Returns the CRYPTCATMEMBER* after pPrevMember (IntPtr.Zero: the first), or IntPtr.Zero at the end.</summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr CryptCATEnumerateMember(IntPtr hCatalog, IntPtr pPrevMember);

        /// <summary>Returns the member's CRYPTCATATTRIBUTE* after pPrevAttr, or IntPtr.Zero at the end.</summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr CryptCATEnumerateAttr(IntPtr hCatalog, IntPtr pCatMember, IntPtr pPrevAttr);

        /// <summary>Returns the catalog's own CRYPTCATATTRIBUTE* after pPrevAttr, or IntPtr.Zero at the end.</summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr CryptCATEnumerateCatAttr(IntPtr hCatalog, IntPtr pPrevAttr);

        /// <summary>Opens a catalog definition file; returns a CRYPTCATCDF* or IntPtr.Zero.</summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CryptCATCDFOpen(string pwszFilePath, PFN_CDF_PARSE_ERROR_CALLBACK pfnParseError);

        /// <summary>Hashes the member after pwszPrevCDFTag and returns its tag, or IntPtr.Zero after the last.</summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr CryptCATCDFEnumMembersByCDFTagEx(IntPtr pCDF, IntPtr pwszPrevCDFTag, PFN_CDF_PARSE_ERROR_CALLBACK pfnParseError,
            out IntPtr ppMember, [MarshalAs(UnmanagedType.Bool)] bool fContinueOnError, IntPtr pvReserved);

        /// <summary>Writes the catalog named by the definition file and frees pCDF.</summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CryptCATCDFClose(IntPtr pCDF);

        /// <summary>Returns the CRYPT_PROVIDER_DATA* of a WinVerifyTrust state handle.</summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr WTHelperProvDataFromStateData(IntPtr hStateData);

        /// <summary>Returns a CRYPT_PROVIDER_SGNR* (a signer, or its counter signer), or IntPtr.Zero.</summary>
        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr WTHelperGetProvSignerFromChain(IntPtr pProvData, int idxSigner,
            [MarshalAs(UnmanagedType.Bool)] bool fCounterSigner, int idxCounterSigner);

        /// <summary>CreateFileW. lpSecurityAttributes is a pointer (0 for none).</summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateFileW", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, nuint lpSecurityAttributes,
            uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseHandle(IntPtr hObject);
    }
}
