using System.ComponentModel;

namespace System.IO;

/// <summary>
///     表示流对象的各种操作帮助类。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class StreamExtensions
{
    #region 共享方法

    /// <summary>
    ///     生成一个不含 dash (“-”) 的 MD5 加密的字符串。
    /// </summary>
    /// <param name="stream">
    ///     源流。
    /// </param>
    /// <param name="offset">
    ///     计算完成后重新定位流所用的偏移字节数。
    /// </param>
    /// <param name="seekOrigin">
    ///     相对于开始、当前位置或流尾部的偏移。
    /// </param>
    /// <returns>
    ///     返回一个不含 dash (“-”) 的 MD5 加密字符串。
    /// </returns>
    public static string ComputeMD5Hash(this Stream stream, long offset = 0L, SeekOrigin seekOrigin = SeekOrigin.Begin)
    {
        // The hash reads from the current position to the end of the stream, so the caller must
        // position the stream before calling.
        try
        {
            using var md5 = Security.Cryptography.MD5.Create();
            return md5.ComputeHash(stream).ToHexString();
        }
        finally
        {
            // Runs even when hashing throws. With the defaults the stream is rewound to its start,
            // and a non-seekable stream throws here.
            stream.Seek(offset, seekOrigin);
        }
    }

    #endregion
}
