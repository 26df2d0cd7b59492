/*
 * Reads a signed catalog's member hashes and header attributes through the WinTrust catalog API,
 * and builds a catalog from a definition file. GetHashes opens the catalog and first maps each
 * member's File path to its hash tag. It then walks the header attributes: File entries add paths
 * with an empty hash and the rest become attributes. It always closes the handle. Generate opens
 * the definition, hashes its members one by one, and treats a failed close as a failed build.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using CatalogVersion = System.Int32;

using static PInvoke.WinTrust;

namespace System.Security.Cryptography
{
    public static partial class Cataloging
    {
        /// <summary>
        /// 读取目录文件的成员与特性。
        /// </summary>
        /// <param name="catalogFile">目录文件的完整路径。</param>
        /// <param name="catalogVersion">目录文件的版本。</param>
        /// <param name="attributes">目录文件表头定义的特性（<see cref="OID_File"/> 之外的）。</param>
        /// <returns>
        /// 成员的相对路径与哈希值；表头以 <see cref="OID_File"/> 记下的路径（空文件和下属的目录文件）的哈希值为空字符串。
        /// </returns>
        private static Dictionary<string, string> GetHashes(string catalogFile, out CatalogVersion catalogVersion, out Dictionary<string, string> attributes)
        {
            var hCatalog = CryptCATOpen(catalogFile, CRYPTCAT_OPEN_EXISTING, IntPtr.Zero, 0, 0);
            if (hCatalog == INVALID_HANDLE_VALUE)
            {
                // new Win32Exception() carries the last Win32 error code as the inner exception.
                throw new InvalidOperationException($"Unable to open catalog file \"{catalogFile}\".", new Win32Exception());
            }

            try
            {
                // Paths compare case-insensitively under the current culture, so Foo.dll and
                // FOO.DLL share one entry and the later write wins.
                var relativePaths = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
                attributes = new Dictionary<string, string>();
                catalogVersion = GetCatalogVersion(hCatalog);

                // <HASH>relativePath=... 成员：引用标记为文件的哈希值，特性 File 为其相对路径。
                for (var pMember = CryptCATEnumerateMember(hCatalog, IntPtr.Zero); pMember != IntPtr.Zero; pMember = CryptCATEnumerateMember(hCatalog, pMember))
                {
                    var member = Marshal.PtrToStructure<CRYPTCATMEMBER>(pMember);
                    for (var pAttr = CryptCATEnumerateAttr(hCatalog, pMember, IntPtr.Zero); pAttr != IntPtr.Zero; pAttr = CryptCATEnumerateAttr(hCatalog, pMember, pAttr))
                    {
                        var relativePath = GetAttribute(pAttr, OID_File);
                        // A member's first attribute with a non-empty File value gives its path;
                        // its remaining attributes are not read.
                        if (relativePath.Length != 0)
                        {
                            relativePaths[relativePath] = member.pwszReferenceTag;
                            break;
                        }
                    }
                }

                // CATATTRx=0x10010001:File:relativePath 记下空文件和下属的目录文件，其它为目录的特性。
                for (var pAttr = CryptCATEnumerateCatAttr(hCatalog, IntPtr.Zero); pAttr != IntPtr.Zero; pAttr = CryptCATEnumerateCatAttr(hCatalog, pAttr))
                {
                    var referenceTag = GetAttribute(pAttr, out var value);
                    if (string.Equals(referenceTag, OID_File, StringComparison.OrdinalIgnoreCase))
                    {
                        // A File header entry records an empty hash and replaces any hash a member
                        // gave the same path.
                        relativePaths[value] = string.Empty;
                    }
                    else
                    {
                        // A repeated tag keeps its last value.
                        attributes[referenceTag] = value;
                    }
                }

                return relativePaths;
            }
            finally
            {
                // Runs on every exit, including a throw while enumerating.
                CryptCATClose(hCatalog);
            }
        }

        /// <summary>
        /// 使用目录定义文件生成目录文件。
        /// </summary>
        /// <param name="catalogDefinitionFile">目录定义文件的完整路径。</param>
        private static void Generate(string catalogDefinitionFile)
        {
            var pCDF = CryptCATCDFOpen(catalogDefinitionFile, parseError);
            if (pCDF == IntPtr.Zero)
            {
                throw new InvalidOperationException($"Unable to open catalog definition file \"{catalogDefinitionFile}\".", new Win32Exception());
            }

            bool closed;
            try
            {
                // 逐个计算成员的哈希值；关闭时写出目录文件。
                var tag = IntPtr.Zero;
                // Each call advances to the next member; a zero result ends the loop.
                while ((tag = CryptCATCDFEnumMembersByCDFTagEx(pCDF, tag, parseError, out _, true, IntPtr.Zero)) != IntPtr.Zero)
                {
                }
            }
            finally
            {
                // Closing in finally releases the definition even when enumeration throws; that
                // exception then propagates and the close result is not checked.
                closed = CryptCATCDFClose(pCDF);
            }

            if (!closed)
            {
                throw new InvalidOperationException($"Unable to create catalog from \"{catalogDefinitionFile}\".", new Win32Exception());
            }
        }
    }
}
