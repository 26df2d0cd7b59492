/*
 * Holds the result of checking one catalog file against a directory, with child results for
 * subcatalogs nested into a tree. The constructor wraps the supplied lists and dictionaries as
 * read-only views over the caller's instances rather than copies. Verify walks the whole tree
 * through Additional. It collects every missing and mismatched path relative to the root catalog's
 * folder and turns them into a two-section text report, where an empty report means the check
 * passed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace System.Security.Cryptography
{
    /// <summary>
    /// 目录信息。
    /// </summary>
    [DebuggerDisplay("[{IsValid}] Signature: {Signature}")]
    public sealed class CatalogInfo
    {
        /// <summary>
        /// 获取目录是否为有效状态。
        /// </summary>
        public bool IsValid { get; }

        /// <summary>
        /// 获取目录文件的完整路径及名称。
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// 获取目录文件表头声明的哈希算法，如 SHA1 或 SHA256。
        /// </summary>
        public string HashAlgorithm { get; }

        /// <summary>
        /// 表示目录文件的数字签名信息。
        /// </summary>
        public SignatureInfo Signature { get; }

        /// <summary>
        /// 获取校验路径与目录文件比较后缺失的路径列表。
        /// </summary>
        public ReadOnlyCollection<string> Misses { get; }

        /// <summary>
        /// 获取校验路径与目录文件比较后内容不匹配的路径列表。
        /// </summary>
        public ReadOnlyCollection<string> Mismatches { get; }

        /// <summary>
        /// 获取目录文件定义的内容描述。
        /// </summary>
        public ReadOnlyDictionary<string, string> Attributes { get; }

        /// <summary>
        /// 获取校验路径内容的哈希值字典。
        /// </summary>
        public ReadOnlyDictionary<string, string> FileHashes { get; }

        /// <summary>
        /// 获取目录文件内容的哈希值字典。
        /// </summary>
        public ReadOnlyDictionary<string, string> CatalogHashes { get; }

        /// <summary>
        /// 获取子目录的校验结果集合。
        /// </summary>
        public ReadOnlyCollection<CatalogInfo> Children { get; }

        /// <summary>
        /// Every collection argument except children must be non-null, because the read-only
        /// wrappers reject null. A null children list becomes an empty one.
        /// </summary>
        internal CatalogInfo(bool isValid, string fileName, string hashAlgorithm, SignatureInfo signature,
            IList<string> misses, IList<string> mismatches, IDictionary<string, string> attributes,
            IDictionary<string, string> fileHashes, IDictionary<string, string> catalogHashes, IList<CatalogInfo> children = null)
        {
            IsValid = isValid;
            FileName = fileName;
            HashAlgorithm = hashAlgorithm;
            Signature = signature;
            Misses = new ReadOnlyCollection<string>(misses);
            Mismatches = new ReadOnlyCollection<string>(mismatches);
            Attributes = new ReadOnlyDictionary<string, string>(attributes);
            FileHashes = new ReadOnlyDictionary<string, string>(fileHashes);
            CatalogHashes = new ReadOnlyDictionary<string, string>(catalogHashes);
            Children = new ReadOnlyCollection<CatalogInfo>(children ?? Array.Empty<CatalogInfo>());
        }

        /// <summary>
        /// 校验指定的目录。
        /// </summary>
        /// <param name="report">包含缺失和损坏的报告。</param>
        /// <returns>如果返回 <see langword="true"/> 表示校验通过，否则为 <see langword="false"/> 表示校验失败。</returns>
        public bool Verify(out string report)
        {
            StringBuilder miss = new StringBuilder();
            StringBuilder bad = new StringBuilder();
            // Report paths are made relative to the folder holding the root catalog, so entries
            // from nested catalogs carry their subfolder prefix.
            string relativeTo = Path.GetDirectoryName(FileName);

            Additional(this, relativeTo, miss, bad);

            var builder = new StringBuilder(miss.Length + bad.Length);
            if (miss.Length != 0)
            {
                builder.Append($"缺失：{Environment.NewLine}{miss}");
            }

            if (bad.Length != 0)
            {
                // A blank line separates the two sections only when both are present.
                if (builder.Length != 0) builder.AppendLine();

                builder.Append($"损坏：{Environment.NewLine}{bad}");
            }

            // Each appended path ends with a newline, so trailing newline characters are trimmed.
            // With nothing missing or mismatched anywhere in the tree, the report is empty and
            // Verify returns true whatever IsValid says.
            report = builder.ToString().TrimEnd(Environment.NewLine.ToCharArray());

            return report.Length == 0;
        }

        /// <summary>
        /// Recurses depth-first and appends each child's entries before its parent's own, so
        /// subfolder paths come first in each section.
        /// </summary>
        private static void Additional(CatalogInfo catalogInfo, string relativeTo, StringBuilder misses, StringBuilder mismatches)
        {
            // GetRelativePath gives "." for the root's own folder, and trimming turns that into an
            // empty prefix. For a catalog in root\sub it gives "sub", so a missing "a.dll" is
            // reported as "sub\a.dll".
            var relativePath = Path.GetRelativePath(relativeTo, Path.GetDirectoryName(catalogInfo.FileName)).TrimStart('.');
            foreach (var child in catalogInfo.Children)
            {
                Additional(child, relativeTo, misses, mismatches);
            }

            foreach (var miss in catalogInfo.Misses)
            {
                misses.AppendLine(Path.Combine(relativePath, miss));
            }

            foreach (var mismatch in catalogInfo.Mismatches)
            {
                mismatches.AppendLine(Path.Combine(relativePath, mismatch));
            }
        }
    }
}
