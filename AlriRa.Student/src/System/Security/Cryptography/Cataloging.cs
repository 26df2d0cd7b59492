/*
 * Builds and checks Windows security catalogs that cover whole directory trees, where each covered
 * directory may hold its own catalog in a file named exactly ".cat". Generation writes a catalog
 * definition text file to a temporary path: hashed member lines for non-empty files, and header
 * attributes for empty files and for subdirectories that already have their own ".cat". That file
 * is then passed to the single-argument Generate overload. Verification reads the catalog's
 * recorded hashes, hashes the files on disk with the same rules, and compares the two maps. It
 * then walks subdirectories to verify nested catalogs as a tree. The ".cat" and empty-file
 * handling must stay identical between the generation and hashing walks, or keys stop matching.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using FileInfo = System.IO.FileInfo;
using System.Text;
using System.Runtime.InteropServices;
using CatalogVersion = System.Int32;

using static PInvoke.WinTrust;

namespace System.Security.Cryptography
{
    /// <summary>
    /// 目录的枚举和验证操作。
    /// </summary>
    /// <remarks>
    /// 参考链接：
    /// <list type="bullet">
    /// <item><description>https://learn.microsoft.com/en-us/windows/win32/seccrypto/cryptography-tools</description></item>
    /// <item><description>https://learn.microsoft.com/en-us/windows/win32/seccrypto/certificate-trust-lists-versus-security-catalog-files</description></item>
    /// <item><description>https://learn.microsoft.com/en-us/windows/win32/seccrypto/catalog-files#header</description></item>
    /// <item><description>https://learn.microsoft.com/en-us/previous-versions/windows/desktop/legacy/aa382384(v=vs.85)#hwvtstatedata</description></item>
    /// <item><description>https://devblogs.microsoft.com/oldnewthing/20200619-00/?p=103848</description></item>
    /// </list>
    /// </remarks>
    public static partial class Cataloging
    {
        /// <summary>
        /// Each code is an area base plus a small local offset. For example,
        /// CRYPTCAT_E_CDF_MEMBER_FILENOTFOUND is 0x10000 + 4 = 0x10004, and ParseErrorCallback
        /// matches dwLocalError against these combined values.
        /// </summary>
        private static class NativeConstants
        {
            /// <summary>
            /// 调用 <see cref="CryptFindOIDInfo"/> 方法时，<see cref="CRYPT_OID_INFO.pszOID"/> 成员被用作搜索键。
            /// 如果密钥未命中，则在使用 <see cref="CryptRegisterOIDInfo"/> 函数动态注册的 OID 表中搜索 OID 值。
            /// </summary>
            internal const int CRYPT_OID_INFO_OID_KEY = 1;

            /// <summary>
            /// 调用 <see cref="CryptFindOIDInfo"/> 方法时，<see cref="CRYPT_OID_INFO.pwszName"/> 成员被用作搜索键。
            /// <see cref="CryptRegisterOIDInfo"/> 函数不能用于注册加密算法名称。
            /// </summary>
            internal const int CRYPT_OID_INFO_NAME_KEY = 2;

            /// <summary>
            /// 调用 <see cref="CryptFindOIDInfo"/> 方法时，<see cref="CRYPT_OID_INFO.dwAlgId"/> 成员被用作搜索键。
            /// <see cref="CryptRegisterOIDInfo"/> 函数不能用于注册算法 ID。
            /// </summary>
            internal const int CRYPT_OID_INFO_CNG_ALGID_KEY = 5;

            /// <summary>
            /// 认证范围。
            /// </summary>
            public const int CRYPTCAT_E_AREA_HEADER = 0x00000000;

            /// <summary>
            /// 成员范围。
            /// </summary>
            public const int CRYPTCAT_E_AREA_MEMBER = 0x00010000;

            /// <summary>
            /// 属性范围。
            /// </summary>
            public const int CRYPTCAT_E_AREA_ATTRIBUTE = 0x00020000;

            /// <summary>
            /// <see cref="CRYPTCAT_E_AREA_HEADER"/> 范围内，出现了不支持的关键字。
            /// </summary>
            public const int CRYPTCAT_E_CDF_UNSUPPORTED = (CRYPTCAT_E_AREA_HEADER + 1);

            /// <summary>
            /// <see cref="CRYPTCAT_E_AREA_HEADER"/> 范围内，出现了重复的条目。
            /// </summary>
            public const int CRYPTCAT_E_CDF_DUPLICATE = CRYPTCAT_E_AREA_HEADER + 2;

            /// <summary>
            /// <see cref="CRYPTCAT_E_AREA_HEADER"/> 范围内，文件缺少成员行。
            /// </summary>
            public const int CRYPTCAT_E_CDF_TAGNOTFOUND = CRYPTCAT_E_AREA_HEADER + 4;

            /// <summary>
            /// <see cref="CRYPTCAT_E_AREA_MEMBER"/> 范围内，未找到成员的文件名或路径。
            /// </summary>
            public const int CRYPTCAT_E_CDF_MEMBER_FILE_PATH = (CRYPTCAT_E_AREA_MEMBER + 1);

            /// <summary>
            /// <see cref="CRYPTCAT_E_AREA_MEMBER"/> 范围内，无法创建文件的哈希值。
            /// </summary>
            public const int CRYPTCAT_E_CDF_MEMBER_INDIRECTDATA = CRYPTCAT_E_AREA_MEMBER + 2;

            /// <summary>
            /// <see cref="CRYPTCAT_E_AREA_MEMBER"/> 范围内，未找到要散列的文件。
            /// </summary>
            public const int CRYPTCAT_E_CDF_MEMBER_FILENOTFOUND = CRYPTCAT_E_AREA_MEMBER + 4;

            /// <summary>
            /// <see cref="CRYPTCAT_E_AREA_ATTRIBUTE"/> 范围内，GUID 转换不成功。
            /// </summary>
            public const int CRYPTCAT_E_CDF_BAD_GUID_CONV = CRYPTCAT_E_AREA_ATTRIBUTE + 1;

            /// <summary>
            /// <see cref="CRYPTCAT_E_AREA_ATTRIBUTE"/> 范围内，缺少属性值。
            /// </summary>
            public const int CRYPTCAT_E_CDF_ATTR_TOOFEWVALUES = CRYPTCAT_E_AREA_ATTRIBUTE + 2;

            /// <summary>
            /// <see cref="CRYPTCAT_E_AREA_ATTRIBUTE"/> 范围内，属性值的类型不正确。
            /// </summary>
            public const int CRYPTCAT_E_CDF_ATTR_TYPECOMBO = CRYPTCAT_E_AREA_ATTRIBUTE + 4;
        }

        /// <summary>
        /// Attribute name used for the header entries that stand for empty files and nested
        /// catalogs, and in each member's ATTR1 line.
        /// </summary>
        private const string OID_File = "File";

        /// <summary>
        /// 获取 SHA1 算法的对象标识符（OID）。
        /// </summary>
        /// <remarks>
        /// 参考链接：
        /// <list type="bullet">
        /// <item><description>http://oid-base.com/get/1.3.14.3.2.26</description></item>
        /// <item><description>https://learn.microsoft.com/en-us/windows/win32/seccrypto/object-identifiers?redirectedfrom=MSDN</description></item>
        /// </list>
        /// </remarks>
        private const string OID_SHA1 = "1.3.14.3.2.26";

        /// <summary>
        /// 获取 SHA256 算法的对象标识符（OID）。
        /// </summary>
        /// <remarks>
        /// 参考链接：http://oid-base.com/get/2.16.840.1.101.3.4.2.1
        /// </remarks>
        private const string OID_SHA256 = "2.16.840.1.101.3.4.2.1";
        /// <summary>
        /// Used as a whole file name, not an extension, so Path.Combine(dir, SelfSigned) names a
        /// file literally called ".cat" inside dir.
        /// </summary>
        private const string SelfSigned = ".cat";

        /// <summary>
        /// Because this delegate is held in a static readonly field, it stays reachable for the
        /// life of the process, so garbage collection cannot invalidate a function pointer made
        /// from it.
        /// </summary>
        private static readonly PFN_CDF_PARSE_ERROR_CALLBACK parseError = new(ParseErrorCallback);

        /// <summary>
        /// 使用指定的版本和路径列表生成目录文件。
        /// </summary>
        /// <param name="catalogFile">目录文件的完整路径或名称。</param>
        /// <param name="catalogVersion">目录文件的版本，用于指定哈希算法。</param>
        /// <param name="attributes">
        /// 指定生成目录成员的特性。包含键值对，如键为：<see cref="OID_File"/>：表示目录成员的标识符，值为：表示目录成员的编码，需要符合文件安全引用的命名规范。
        /// </param>
        /// <param name="paths">
        /// 要生成目录成员的路径列表，方法中将详尽枚举指定目录下的子目录或文件，排除掉空文件，并校验除目录文件（.cat）之外的唯一性。
        /// 路径如果是一个目录时，将忽略该目录及其下的子目录中包含的自签名目录文件；路径如果是一个文件时，将自动排除空文件。
        /// </param>
        public static void Generate(string catalogFile, CatalogVersion catalogVersion, IDictionary<string, string> attributes = null, params string[] paths)
        {
            // GetRandomFileName only makes a name; the file itself is created later by
            // GenerateCatalogDefinitionFile with FileMode.Create.
            string catalogDefinitionFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            // The finally block removes the temporary definition file whether generation succeeds
            // or throws. File.Delete does not throw if the file was never created.
            try
            {
                GenerateCatalogDefinitionFile(catalogDefinitionFile, catalogFile, catalogVersion, attributes, paths);
                Generate(catalogDefinitionFile);
            }
            finally
            {
                File.Delete(catalogDefinitionFile);
            }
        }

        /// <summary>
        /// 使用指定的版本和程序集编译信息生成自签名目录文件。
        /// </summary>
        /// <param name="catalogVersion">目录文件的版本，用于指定哈希算法。</param>
        /// <param name="attributes">
        /// 指定生成目录成员的特性。包含键值对，如键为：<see cref="OID_File"/>：表示目录成员的标识符，值为：表示目录成员的编码，需要符合文件安全引用的命名规范。
        /// </param>
        /// <param name="directories">
        /// 要生成目录成员的路径列表，方法中将详尽枚举指定目录下的子目录或文件，排除掉空文件，并校验除自签名目录文件（.cat）之外的唯一性。
        /// 集合中包含若干目录列表时，这些目录的顺数<strong>必须</strong>为自底向上排序。
        /// 
        /// 路径如果是一个目录时，将忽略该目录及其下的子目录中包含的自签名目录文件；路径如果是一个文件时，将自动排除空文件。
        /// </param>
        /// <returns>生成的自签名目录文件集合。</returns>
        /// <exception cref="DirectoryNotFoundException"><paramref name="directories"/> 元素中的目录，在文件系统中无效。</exception>
        /// <exception cref="IOException">
        /// 删除 <paramref name="directories"/> 中元素的自签名目录文件时失败。这种情况下，通常原因是其它进程正在读写该文件。
        /// </exception>
        public static ReadOnlyCollection<string> Generate(CatalogVersion catalogVersion, SortedSet<string> directories, IDictionary<string, string> attributes = null)
        {
            // Every directory is checked before any work starts, so one missing directory leaves
            // all existing catalogs untouched.
            foreach (var path in directories)
            {
                if (!Directory.Exists(path)) throw new DirectoryNotFoundException("Directory not found: " + path);
            }

            var catalogFiles = new List<string>(directories.Count);
            // Reversing the sorted set puts deeper paths first. For example, {"D:\app",
            // "D:\app\lib"} is processed as lib, then app. Lib's ".cat" then already exists when
            // app is enumerated, so app's catalog references "lib\.cat" instead of hashing lib's
            // files again.
            foreach (var directory in directories.Reverse())
            {
                var catalogFile = Path.Combine(directory, SelfSigned);

                // An old ".cat" must go first, because the directory walk treats a directory
                // holding ".cat" as already covered. It would emit just one ".cat" entry instead
                // of enumerating the directory.
                File.Delete(catalogFile);
                Generate(catalogFile, catalogVersion, attributes, directory);

                catalogFiles.Add(catalogFile);
            }

            // Paths are listed in creation order, deepest directory first.
            return new ReadOnlyCollection<string>(catalogFiles);
        }

        /// <summary>
        /// 生成目录定义文件。
        /// </summary>
        /// <param name="catalogDefinitionFile">要创建的目录定义文件的完整路径及名称。</param>
        /// <param name="catalogFile">目录文件的完整路径或名称。</param>
        /// <param name="catalogVersion">目录文件的版本，用于指定哈希算法。</param>
        /// <param name="attributes">
        /// 指定生成目录成员的特性。包含键值对，如键为：<see cref="OID_File"/>：表示目录成员的标识符，值为：表示目录成员的编码，需要符合文件安全引用的命名规范。
        /// </param>
        /// <param name="paths">
        /// 要生成目录成员的路径列表，方法中将详尽枚举指定目录下的子目录或文件，排除掉空文件，并校验除目录文件（.cat）之外的唯一性。
        /// 路径如果是一个目录时，将忽略该目录及其下的子目录中包含的自签名目录文件；路径如果是一个文件时，将自动排除空文件。
        /// </param>
        public static void GenerateCatalogDefinitionFile(string catalogDefinitionFile, string catalogFile, CatalogVersion catalogVersion,
            IDictionary<string, string> attributes = null, params string[] paths)
        {
            // An unsupported version throws PlatformNotSupportedException here, before anything is
            // written to disk.
            var hashAlgorithms = GetCatalogHashAlgorithms(catalogVersion);
            var relativePaths = new HashSet<string>();

            var catalogHeader = new StringBuilder(128);
            var catalogFiles = new StringBuilder(512);
            // A single counter numbers both the caller's header attributes and the File attributes
            // added during the walk, so CATATTR numbers never repeat. The ref parameters carry it
            // through the recursion.
            int index = 1;

            /*
             * [CatalogHeader]
             * Name=catalog.cat
             * CatalogVersion=2
             * HashAlgorithms=SHA256
             * 
             * [CatalogFiles]
             * <HASH>File0=somerandom_file.name
             * <HASH>somerandom_file.nameATTR1=0x10010001:File:SomeRandomData
             * <HASH>File2=another_random_file.name
             * <HASH>another_random_file.nameATTR1=0x10010001:File:SomeOtherData
             * 
             * Name = 设置新编录文件的名称
             * CATATTRx=0x10010001:EntryName:EntryValue，如果需要，可以在 [CatalogHeader] 节定义额外的特性。
             * <HASH>File0= 定义 某文件 散列值
             * <HASH><filename>attribute1=0x10010001:attribute:value，如果需要，可以在 [CatalogFiles] 节定义额外的特性，带 <filename> 附加了哈希算法的前缀，引用关联的文件。
             */

            catalogHeader.Append("[CatalogHeader]" + Environment.NewLine);
            // The two sections are built separately because the walk appends to both in
            // interleaved order. They are only joined when the file is written.
            catalogFiles.Append("[CatalogFiles]" + Environment.NewLine);

            catalogHeader.Append("Name=" + catalogFile + Environment.NewLine);
            catalogHeader.Append($"CatalogVersion={catalogVersion}{Environment.NewLine}");
            catalogHeader.Append("HashAlgorithms=" + hashAlgorithms + Environment.NewLine);

            // Each pair becomes one header attribute. For example, {"Product": "X"} yields
            // "CATATTR1=0x10010001:Product:X", and the first empty file found afterwards gets
            // CATATTR2.
            if (attributes != null)
            {
                catalogHeader.Append(Environment.NewLine);
                foreach (var item in attributes)
                {
                    catalogHeader.Append($"CATATTR{index++}=0x10010001:{item.Key}:{item.Value}{Environment.NewLine}");
                }
            }

            // A path that is neither an existing directory nor an existing file is skipped
            // silently. A directory is walked relative to its own full path, while a lone file is
            // keyed by its bare name.
            foreach (var path in paths)
            {
                var di = new DirectoryInfo(path);
                if (di.Exists)
                {
                    AdditionalCatalogDefinitionFile(di.FullName, di, catalogHeader, catalogFiles, relativePaths, ref index);
                }
                else
                {
                    var fi = new FileInfo(path);
                    if (fi.Exists)
                    {
                        AdditionalCatalogDefinitionFile(null, fi, catalogHeader, catalogFiles, relativePaths, ref index);
                    }
                }
            }

            // FileMode.Create overwrites any existing file. The using declaration flushes and
            // closes the writer when the method returns.
            using var writer = new StreamWriter(new FileStream(catalogDefinitionFile, FileMode.Create));

            // WriteLine adds a newline after a header that already ends in one, which leaves a
            // blank line before the [CatalogFiles] section.
            writer.WriteLine(catalogHeader.ToString());
            writer.Write(catalogFiles.ToString());
        }

        /// <summary>
        /// 校验指定的目录。
        /// </summary>
        /// <remarks>
        /// 校验时不校验下属的目录文件的成员。
        /// </remarks>
        /// <param name="directory">要校验的目录。</param>
        /// <returns>目录在指定的目录中不存在时，为 <c>null</c>，否则为其校验结果。</returns>
        public static CatalogInfo Verify(string directory)
        {
            // Only a ".cat" directly in this directory counts. Without one, no nested catalogs are
            // searched for and null is returned.
            var catalogFile = Path.Combine(directory, SelfSigned);
            if (!File.Exists(catalogFile)) return null;

            var catalogInfo = Verify(directory, catalogFile, out var children);

            // The root's own children list, created by the three-argument Verify, receives the
            // nested results found by the subdirectory walk.
            Verify(directory, catalogInfo, children);

            return catalogInfo;
        }

        /// <summary>
        /// 验证指定路径的和程序集之间的一致性。
        /// </summary>
        /// <param name="catalogFile">目录文件的路径名，用于验证文件内容。</param>
        /// <param name="paths">要验证的路径列表。</param>
        /// <returns>验证结果。</returns>
        /// <exception cref="KeyNotFoundException">指定的目录文件中包含的特性值不在 SHA1 和 SHA256 中。</exception>
        public static CatalogInfo Verify(string catalogFile, params string[] paths)
        {
            // The catalog side supplies the expected relative-path-to-hash map and the catalog
            // version. The version picks the hash algorithm that the on-disk files are hashed
            // with.
            var relativePaths = GetHashes(catalogFile, out var catalogVersion, out var catalogInfos);
            var catalogHashAlgorithms = GetCatalogHashAlgorithms(catalogVersion);
            using var context = new HashAlgorithmContext(catalogHashAlgorithms);
            var fileHashes = GetHashes(context, paths);

            // The result is true only when every catalog key was found on disk with an equal hash.
            // Files on disk that the catalog does not list are never reported. No child list is
            // attached, so nested catalogs are not walked.
            return new CatalogInfo(CompareDictionaries(relativePaths, fileHashes, out var misses, out var mismatches),
                catalogFile, catalogHashAlgorithms, Signing.GetSignature(catalogFile),
                misses, mismatches, catalogInfos, fileHashes, relativePaths, null);
        }

        /// <summary>
        /// Keys compare case-insensitively. Dictionary.Add throws ArgumentException if two paths
        /// produce the same key, for example two separate files with the same name. Unlike the
        /// directory-only overload, this one hashes nested ".cat" files like any other file and
        /// descends into their directories.
        /// </summary>
        public static Dictionary<string, string> GetHashes(HashAlgorithmContext context, params string[] paths)
        {
            var fileHashes = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            foreach (var path in paths)
            {
                var di = new DirectoryInfo(path);
                if (di.Exists)
                {
                    CalcHashFromFile(di.FullName, di, fileHashes, false, context);
                }
                else
                {
                    var fi = new FileInfo(path);
                    if (fi.Exists)
                    {
                        CalcHashFromFile(null, fi, fileHashes, context);
                    }
                }
            }

            return fileHashes;
        }

        /// <summary>
        /// Maps the store's public version to 1 or 2. For example, 0x100 and 1 both give 1, and
        /// 0x200 gives 2. Any other value throws.
        /// </summary>
        private static int GetCatalogVersion(IntPtr hCatalog)
        {
            /*
             * dwPublicVersion:
             *     0x00000001 或 CRYPTCAT_VERSION_1 (0x100)：版本 1，使用 SHA1。
             *     CRYPTCAT_VERSION_2 (0x200)：版本 2，使用 SHA256。
             */

            CRYPTCATSTORE cs = Marshal.PtrToStructure<CRYPTCATSTORE>(CryptCATStoreFromHandle(hCatalog));

            return cs.dwPublicVersion switch
            {
                1 or 0x100 => 1,
                0x200 => 2,
                _ => throw new InvalidOperationException("Unknown catalog version."),
            };
        }

        /// <summary>
        /// The returned name is written into the definition file's HashAlgorithms line and also
        /// selects the HashAlgorithmContext algorithm, so generation and verification use the same
        /// hash.
        /// </summary>
        private static string GetCatalogHashAlgorithms(int catalogVersion)
        {
            return catalogVersion switch
            {
                1 => "SHA1",
                2 => "SHA256",
                _ => throw new PlatformNotSupportedException(),
            };
        }

        /// <summary>
        /// Walks one directory: subdirectories first, then files, top level only at each step, with
        /// recursion done by hand.
        /// </summary>
        private static void AdditionalCatalogDefinitionFile(string relativeTo, DirectoryInfo directoryToHash, StringBuilder catalogHeader, StringBuilder catalogFiles, HashSet<string> relativePaths, ref int index)
        {
            var pathname = Path.Combine(directoryToHash.FullName, SelfSigned);

            // A directory holding ".cat" is treated as covered by that catalog. Only "sub\.cat" is
            // recorded as a header attribute, and its contents are not enumerated.
            if (File.Exists(pathname))
            {
                var relativePath = Path.GetRelativePath(relativeTo, pathname);

                // The HashSet uses the default ordinal, case-sensitive comparer, so a repeated
                // relative path stops generation with InvalidOperationException.
                if (!relativePaths.Add(relativePath)) throw new InvalidOperationException("Found duplicate files relativePath: " + relativePath);

                AdditionalCatalogDefinitionFile(relativePath, catalogHeader, ref index);
            }
            else
            {
                var children = directoryToHash.GetDirectories("*", SearchOption.TopDirectoryOnly);
                foreach (var di in children)
                {
                    AdditionalCatalogDefinitionFile(relativeTo, di, catalogHeader, catalogFiles, relativePaths, ref index);
                }

                // "*.*" matches every file name here. A ".cat" can never appear in this list,
                // because a directory containing one takes the other branch.
                var files = directoryToHash.GetFiles("*.*", SearchOption.TopDirectoryOnly);
                foreach (var fi in files)
                {
                    AdditionalCatalogDefinitionFile(relativeTo, fi, catalogHeader, catalogFiles, relativePaths, ref index);
                }
            }
        }

        private static void AdditionalCatalogDefinitionFile(string relativeTo, FileInfo fileToHash, StringBuilder catalogHeader, StringBuilder catalogFiles, HashSet<string> relativePaths, ref int index)
        {
            // A file passed in directly is keyed by its bare name. So "a\x.txt" and "b\x.txt"
            // passed together both become "x.txt" and throw as duplicates.
            var relativePath = relativeTo == null ? fileToHash.Name : Path.GetRelativePath(relativeTo, fileToHash.FullName);

            if (!relativePaths.Add(relativePath)) throw new InvalidOperationException("Found duplicate files relativePath: " + relativePath);

            // A zero-length file gets no hashed member line, only a File header attribute carrying
            // its relative path. The hashing walk matches this by recording empty files with an
            // empty hash.
            if (fileToHash.Length == 0)
            {
                AdditionalCatalogDefinitionFile(relativePath, catalogHeader, ref index);
            }
            else
            {
                // The tag is the relative path and the value is the absolute file to hash. For
                // "bin\a.dll" under D:\app, this gives "<HASH>bin\a.dll=D:\app\bin\a.dll" plus an
                // ATTR1 line whose value is "bin\a.dll".
                catalogFiles.Append("<HASH>" + relativePath + "=" + fileToHash.FullName + Environment.NewLine);
                catalogFiles.Append("<HASH>" + relativePath + "ATTR1=0x11010001:File:" + relativePath + Environment.NewLine);
            }
        }

        private static void AdditionalCatalogDefinitionFile(string relativePath, StringBuilder catalogHeader, ref int index)
        {
            catalogHeader.Append($"CATATTR{index++}=0x10010001:{OID_File}:{relativePath}{Environment.NewLine}");
        }

        /// <summary>
        /// Reads the attribute structure at the pointer. It returns its reference tag and passes
        /// the value back as a UTF-16 string read from pbValue.
        /// </summary>
        private static string GetAttribute(IntPtr pPrevAttr, out string value)
        {
            CRYPTCATATTRIBUTE attribute = Marshal.PtrToStructure<CRYPTCATATTRIBUTE>(pPrevAttr);

            value = Marshal.PtrToStringUni(attribute.pbValue);

            return attribute.pwszReferenceTag;
        }

        /// <summary>
        /// Returns an empty string when the tag differs, ignoring case. That result looks the same
        /// as a matching attribute whose value is empty.
        /// </summary>
        private static string GetAttribute(IntPtr pPrevAttr, string referenceTag)
        {
            CRYPTCATATTRIBUTE attribute = Marshal.PtrToStructure<CRYPTCATATTRIBUTE>(pPrevAttr);

            if (!string.Equals(attribute.pwszReferenceTag, referenceTag, StringComparison.OrdinalIgnoreCase)) return string.Empty;

            return Marshal.PtrToStringUni(attribute.pbValue);
        }

        /// <summary>
        /// The same new list is passed to the CatalogInfo constructor and returned through
        /// children. The recursive Verify then adds nested catalog results to it.
        /// </summary>
        private static CatalogInfo Verify(string directory, string catalogFile, out List<CatalogInfo> children)
        {
            var relativePaths = GetHashes(catalogFile, out var catalogVersion, out var catalogInfos);
            var catalogHashAlgorithms = GetCatalogHashAlgorithms(catalogVersion);
            using var context = new HashAlgorithmContext(catalogHashAlgorithms);
            var fileHashes = GetHashes(directory, context);

            return new CatalogInfo(CompareDictionaries(relativePaths, fileHashes, out var misses, out var mismatches),
                catalogFile, catalogHashAlgorithms, Signing.GetSignature(catalogFile),
                misses, mismatches, catalogInfos, fileHashes, relativePaths,
                children = new List<CatalogInfo>());
        }

        /// <summary>
        /// Only direct subdirectories are listed. A directory without ".cat" is searched with the
        /// same parent and list, so a catalog several levels down still attaches to the nearest
        /// catalog above it.
        /// </summary>
        private static void Verify(string directory, CatalogInfo parent, List<CatalogInfo> children)
        {
            foreach (var path in Directory.GetDirectories(directory, "*"))
            {
                var catalogFile = Path.Combine(path, SelfSigned);

                if (File.Exists(catalogFile))
                {
                    // Verifies the nested catalog against its own directory, then continues below
                    // it with that catalog's own child list.
                    var catalogInfo = Verify(path, catalogFile, out var subs);

                    // A null list simply collects nothing.
                    children?.Add(catalogInfo);

                    Verify(path, catalogInfo, subs);
                }
                else
                {
                    Verify(path, parent, children);
                }
            }
        }
        /// <summary>
        /// The top directory's own ".cat" is hashed as an ordinary file here. That does no harm,
        /// because comparison only looks up keys taken from the catalog.
        /// </summary>
        private static Dictionary<string, string> GetHashes(string directory, HashAlgorithmContext context)
        {
            var fileHashes = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            CalcHashFromFile(directory, new DirectoryInfo(directory), fileHashes, true, context);

            return fileHashes;
        }
        private static void CalcHashFromFile(string relativeTo, DirectoryInfo directoryToHash, Dictionary<string, string> fileHashes, bool selfSigned, HashAlgorithmContext context)
        {
            var children = directoryToHash.GetDirectories("*");
            foreach (var di in children)
            {
                // When selfSigned is true, a subdirectory holding ".cat" gets a single entry with
                // an empty hash and is not descended. This mirrors the header attribute written
                // during generation.
                if (selfSigned)
                {
                    var pathname = Path.Combine(di.FullName, SelfSigned);

                    if (File.Exists(pathname))
                    {
                        fileHashes.Add(Path.GetRelativePath(relativeTo, pathname), string.Empty);
                    }
                    else
                    {
                        CalcHashFromFile(relativeTo, di, fileHashes, selfSigned, context);
                    }
                }
                else
                {
                    CalcHashFromFile(relativeTo, di, fileHashes, selfSigned, context);
                }
            }

            var files = directoryToHash.GetFiles("*.*");
            foreach (var fi in files)
            {
                CalcHashFromFile(relativeTo, fi, fileHashes, context);
            }
        }

        private static void CalcHashFromFile(string relativeTo, FileInfo fileToHash, Dictionary<string, string> fileHashes, HashAlgorithmContext context)
        {
            var fullName = fileToHash.FullName;
            // An empty file is never opened: it maps to an empty string, the same value recorded
            // for nested catalogs.
            var hash = fileToHash.Length == 0 ? string.Empty : context.CalcHash(fullName);
            var relativePath = relativeTo == null ? fileToHash.Name : Path.GetRelativePath(relativeTo, fullName);

            // Add throws ArgumentException on a duplicate key, using the dictionary's
            // case-insensitive comparer.
            fileHashes.Add(relativePath, hash);
        }

        /// <summary>
        /// Keys found only in pathItems are ignored. Hash text is compared ignoring case. For
        /// example, catalog {a: "AB", b: ""} against disk {a: "ab"} gives no mismatch, b as a miss,
        /// and false.
        /// </summary>
        private static bool CompareDictionaries(IDictionary<string, string> catalogItems, IDictionary<string, string> pathItems, out List<string> misses, out List<string> mismatches)
        {
            misses = new();
            mismatches = new();
            foreach (var catalogItem in catalogItems)
            {
                var key = catalogItem.Key;

                if (pathItems.TryGetValue(key, out var value))
                {
                    if (!string.Equals(catalogItem.Value, value, StringComparison.OrdinalIgnoreCase)) mismatches.Add(key);
                }
                else
                {
                    misses.Add(key);
                }
            }

            return misses.Count == 0 && mismatches.Count == 0;
        }

        private static void ParseErrorCallback(int dwErrorArea, int dwLocalError, string pwszLine)
        {
            // Both area cases only break, so the area value does not affect the outcome.
            switch (dwErrorArea)
            {
                case NativeConstants.CRYPTCAT_E_AREA_HEADER:
                    break;

                case NativeConstants.CRYPTCAT_E_AREA_MEMBER:
                    break;
            }

            // Only the four codes listed throw. Any other error code returns normally.
            switch (dwLocalError)
            {
                case NativeConstants.CRYPTCAT_E_CDF_MEMBER_FILE_PATH:
                    throw new InvalidOperationException("Unable to find FileName or path for catalog member: " + pwszLine);
                case NativeConstants.CRYPTCAT_E_CDF_MEMBER_INDIRECTDATA:
                    throw new InvalidOperationException("Unable to create file hash: " + pwszLine);
                case NativeConstants.CRYPTCAT_E_CDF_MEMBER_FILENOTFOUND:
                    throw new InvalidOperationException("Unable to find file to hash: " + pwszLine);

                case NativeConstants.CRYPTCAT_E_CDF_DUPLICATE:
                    throw new InvalidOperationException("Found duplicate file member in catalog: " + pwszLine);
            }
        }
    }
}
