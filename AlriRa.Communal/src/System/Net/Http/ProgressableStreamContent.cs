using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace System.Net.Http;

/// <summary>
/// 提供由流组成的 HTTP 内容，公开上传进度。
/// </summary>
public sealed class ProgressableStreamContent : HttpContent
{
    private readonly int bufferSize;
    private readonly HttpContent content;
    private readonly HashAlgorithm? algorithm;
    private readonly Action<long, long>? progress;

    /// <summary>
    /// 初始化 <see cref="ProgressableStreamContent"/> 类的新实例。
    /// </summary>
    /// <param name="content">由 <see cref="HttpContent"/> 表示的 HTTP 内容。</param>
    /// <param name="progress">上传进度报告的委托。</param>
    /// <param name="bufferSize">读取流时使用的字节数以及提供上传进度时使用的块大小。</param>
    /// <exception cref="ArgumentNullException"><paramref name="content"/> 为 <see langword="null"/>。</exception>
    public ProgressableStreamContent(HttpContent content, Action<long, long>? progress = default, int bufferSize = 32768)
    {
        // The wrapped content is owned from here on: Dispose disposes it, so callers must not
        // reuse it after handing it over.
        this.content = content ?? throw new ArgumentNullException(nameof(content));
        this.progress = progress;
        // Values below 32768 are raised to 32768, so a smaller bufferSize only changes nothing;
        // 4096 becomes 32768.
        this.bufferSize = Math.Max(bufferSize, 32768);

        // Headers are copied so Content-Type and Content-Length of the inner content travel with
        // this wrapper.
        foreach (var (key, values) in content.Headers)
        {
            Headers.TryAddWithoutValidation(key, values);
        }
    }

    /// <summary>
    /// 初始化 <see cref="ProgressableStreamContent"/> 类的新实例。
    /// </summary>
    /// <param name="content">由 <see cref="HttpContent"/> 表示的 HTTP 内容。</param>
    /// <param name="algorithm">计算当前内容散列。可选参数，设为 <see langword="null"/> 时不计算内容散列。</param>
    /// <param name="progress">上传进度报告的委托。</param>
    /// <param name="bufferSize">读取流时使用的字节数以及提供上传进度时使用的块大小。</param>
    /// <exception cref="ArgumentNullException"><paramref name="content"/> 为 <see langword="null"/>。</exception>
    public ProgressableStreamContent(HttpContent content, HashAlgorithm? algorithm = default, Action<long, long>? progress = default, int bufferSize = 32768) : this(content, progress, bufferSize) => this.algorithm = algorithm;

    /// <summary>
    /// 将 HTTP 内容序列化为流，报告上传进度。
    /// </summary>
    /// <param name="destination">即将加载 HTTP 内容的流。</param>
    /// <param name="context">要使用的传输上下文。如果不使用此上下文或无法访问，可以为 <see langword="null"/>。</param>
    protected override async Task SerializeToStreamAsync(Stream destination, TransportContext? context)
    {
        using var source = await content.ReadAsStreamAsync().ConfigureAwait(false);

        var buffer = new byte[bufferSize];
        var uploaded = 0;
        // The result of TryComputeLength is ignored; length is 0 when the inner content has no
        // Content-Length, so progress then reports (uploaded, 0).
        _ = TryComputeLength(out var length);

        if (algorithm is null)
        {
            while (true)
            {
                var read = source.Read(buffer, 0, bufferSize);
                if (read <= 0)
                {
                    break;
                }
                destination.Write(buffer, 0, read);
                // The first argument is the running total; after three full 32768-byte reads it
                // reports 98304.
                progress?.Invoke(uploaded += read, length);
            }
        }
        else
        {
            while (true) 
            {
                var read = source.Read(buffer, 0, bufferSize);
                if (read <= 0)
                {
                    break;
                }
                // The same bytes written to destination are hashed, so the hash matches exactly
                // what was sent.
                _ = algorithm.TransformBlock(buffer, 0, read, default, 0);
                destination.Write(buffer, 0, read);
                progress?.Invoke(uploaded += read, length);
            }

            // Finishing with an empty final block completes the hash; the result is read from
            // algorithm after serialization, and the algorithm is not reset or disposed here.
            _ = algorithm.TransformFinalBlock(buffer, 0, 0);
        }

        destination.Flush();
    }

    /// <summary>
    /// 计算完整流内容长度（如果可能）。
    /// </summary>
    /// <param name="length">如果能计算长度，则为 HTTP 内容的字节大小，否则为零。</param>
    /// <returns><see langword="true"/>：如果能计算出流的长度；否则为 <see langword="false"/>。</returns>
    protected override bool TryComputeLength(out long length)
    {
        // Returning false with 0 when the length is unknown leaves the length to chunked
        // transfer rather than reporting it as 0.
        length = content.Headers.ContentLength.GetValueOrDefault();
        return content.Headers.ContentLength.HasValue;
    }

    /// <summary>
    /// 释放此 <see cref="ProgressableStreamContent" /> 使用的非托管资源，也可以在释放托管资源时释放其他使用的资源。
    /// </summary>
    /// <param name="disposing"><see langword="true"/> 则释放托管资源和非托管资源；<see langword="false"/> 则只释放非托管资源。</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            content.Dispose();
        }
        base.Dispose(disposing);
    }
}
