/*
 * Wraps another HttpContent so that, when sent, its bytes are copied in chunks to the destination
 * stream, optionally fed through a hash algorithm and reported to a progress callback. The
 * constructor copies the inner content's headers onto the wrapper, SerializeToStreamAsync streams
 * the inner content's body, and TryComputeLength supplies the total that the callback receives.
 * The wrapper disposes the inner content when it is disposed itself. The finished hash is not
 * returned; it stays on the HashAlgorithm object the caller passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace AlriRa.Net.Http
{
    /// <summary>
    /// 带进度参考和签名的HTTP Content内容。
    /// </summary>
    public sealed class ProgressableStreamContent : HttpContent
    {
        /// <summary>
        /// 用于读取流的缓冲区大小。
        /// </summary>
        private readonly int bufferSize;
        /// <summary>
        /// 内容。
        /// </summary>
        private readonly HttpContent content;
        /// <summary>
        /// 签名算法。
        /// </summary>
        private readonly HashAlgorithm algorithm;
        /// <summary>
        /// 进度报告方法。
        /// </summary>
        private readonly Action<long, long> progress;

        /// <summary>
        /// 实例化一个<see cref="ProgressableStreamContent"/>类型的对象。
        /// </summary>
        /// <param name="content">要发送的内容。</param>
        /// <param name="progress">进度报告方法。</param>
        public ProgressableStreamContent(HttpContent content, Action<long, long>? progress = null, int bufferSize = 32 * 1024)
        {
            this.content = content ?? throw new ArgumentNullException(nameof(content));
            this.progress = progress;
            // Values below 32 KiB are raised to it, so a request for 4096 still gets a 32768-byte
            // buffer.
            this.bufferSize = Math.Max(bufferSize, 32 * 1024);

            // Copying the headers makes the wrapper carry the inner content's Content-Type,
            // Content-Length and other headers on the outgoing request.
            foreach (KeyValuePair<string, IEnumerable<string>> header in content.Headers)
            {
                Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
        }

        /// <summary>
        /// 实例化一个<see cref="ProgressableStreamContent"/>类型的对象。
        /// </summary>
        /// <param name="content">要发送的内容。</param>
        /// <param name="algorithm">签名算法。</param>
        /// <param name="progress">进度报告方法。</param>
        public ProgressableStreamContent(HttpContent content, HashAlgorithm? algorithm = null, Action<long, long>? progress = null, int bufferSize = 32 * 1024) : this(content, progress, bufferSize)
        {
            this.algorithm = algorithm;
        }

        /// <summary>
        /// 写入流。
        /// </summary>
        /// <param name="destination">目标流。</param>
        /// <param name="context">与传输流关联的超文本传输协议流的上下文。</param>
        protected override async Task SerializeToStreamAsync(Stream destination, TransportContext context)
        {
            using (Stream source = await content.ReadAsStreamAsync().ConfigureAwait(false))
            {
                byte[] buffer = new byte[bufferSize];
                long totalRead = 0;
                // The boolean result is ignored; when the inner content has no Content-Length, the
                // callback receives 0 as the total.
                TryComputeLength(out long length);

                if (algorithm is null)
                {
                    while (source.Read(buffer, 0, bufferSize) is int read && read > 0)
                    {
                        destination.Write(buffer, 0, read);
                        // The callback gets the running byte count and the total, e.g. (32768,
                        // 100000), then (65536, 100000), and so on.
                        progress?.Invoke(totalRead += read, length);
                    }
                }
                else
                {
                    while (source.Read(buffer, 0, bufferSize) is int read && read > 0)
                    {
                        // Passing a null output buffer only updates the hash state without copying
                        // the bytes anywhere.
                        algorithm.TransformBlock(buffer, 0, read, null, 0);
                        destination.Write(buffer, 0, read);
                        progress?.Invoke(totalRead += read, length);
                    }
                    // A zero-length final block closes the hash after all chunks have been fed, so
                    // the algorithm's Hash property becomes readable.
                    algorithm.TransformFinalBlock(buffer, 0, 0);
                }

                // Flush runs after the last chunk, on both the hashed and the unhashed path.
                destination.Flush();
            }
        }

        /// <summary>
        /// 确定是否可以计算流的长度。
        /// </summary>
        /// <param name="length">长度。</param>
        /// <returns>如果返回 <see langword="true"/>，那么可以进行计算。</returns>
        protected override bool TryComputeLength(out long length)
        {
            // When ContentLength is null, length is set to 0 and false is returned.
            length = content.Headers.ContentLength.GetValueOrDefault();
            return content.Headers.ContentLength.HasValue;
        }

        /// <summary>
        /// 释放内部内容所占用的资源。
        /// </summary>
        /// <param name="disposing">表示是否处置。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The inner content belongs to the wrapper, so disposing the wrapper also disposes
                // it.
                content.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
