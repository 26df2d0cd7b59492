// Stand-in for the COSXML (Tencent COS) SDK: a working local-folder store.
// This file: the transfer tasks, and the TransferManager that runs them on the thread pool.
using System.Diagnostics;
using System.Security.Cryptography;
using COSXML.CosException;
using COSXML.Model;
using COSXML.Model.Tag;
using COSXML.Network;

namespace COSXML.Transfer
{
    public enum TaskState { Waiting, Running, Completed, Failed, Cancel, Pause, Resume, CANCEL = Cancel }

    public sealed class TransferConfig
    {
    }

    public sealed class TransferManager
    {
        private readonly CosXml cosXml;

        public TransferManager(CosXml cosXml, TransferConfig transferConfig)
        {
            this.cosXml = cosXml ?? throw new ArgumentNullException(nameof(cosXml));
            ArgumentNullException.ThrowIfNull(transferConfig);
        }

        public void Upload(COSXMLUploadTask task) => Start(task);
        public void Download(COSXMLDownloadTask task) => Start(task);
        public void Copy(COSXMLCopyTask task) => Start(task);

        private void Start(COSXMLTask task)
        {
            ArgumentNullException.ThrowIfNull(task);
            task.MarkStarted();
            bool debugLog = (cosXml as CosXmlServer)?.Config.DebugLog == true;
            ThreadPool.QueueUserWorkItem(_ => task.Run(debugLog));
        }
    }

    /// <summary>A transfer. Callers attach to the delegate fields, which are invoked on a pool thread.</summary>
    public abstract class COSXMLTask
    {
        public Action<CosRequest> onInternalHandle;
        public Action<long, long> progressCallback;
        public Action<TaskState> onState;
        public Action<CosResult> successCallback;
        public Action<CosClientException, CosServerException> failCallback;

        private readonly object gate = new();
        private readonly CancellationTokenSource cancellation = new();
        private readonly ManualResetEventSlim notPaused = new(true);
        private TaskState state = TaskState.Waiting;
        private bool started;

        internal string Bucket { get; }
        internal string Key { get; }
        internal abstract string Method { get; }
        internal string Name => $"/{Bucket}/{Key?.TrimStart('/')}";

        internal COSXMLTask(string bucket, string key) => (Bucket, Key) = (bucket, key);

        public void Cancel() { if (Move(TaskState.Cancel)) { cancellation.Cancel(); notPaused.Set(); onState?.Invoke(TaskState.Cancel); } }
        public void Pause() { if (Move(TaskState.Pause)) { notPaused.Reset(); onState?.Invoke(TaskState.Pause); } }
        public void Resume() { if (Move(TaskState.Resume)) { notPaused.Set(); onState?.Invoke(TaskState.Resume); } }

        /// <summary>Does the transfer; throws CosClientException or CosServerException on failure.</summary>
        internal abstract CosResult Execute(CancellationToken token);

        internal void MarkStarted()
        {
            lock (gate)
            {
                if (started) throw new InvalidOperationException("The task has already been started.");
                started = true;
            }
        }

        internal void Run(bool debugLog)
        {
            if (Move(TaskState.Running)) onState?.Invoke(TaskState.Running);
            CosResult result = null;
            CosClientException clientException = null;
            CosServerException serverException = null;
            try
            {
                cancellation.Token.ThrowIfCancellationRequested();
                onInternalHandle?.Invoke(new CosRequest(Method, Name));
                result = Execute(cancellation.Token);
            }
            catch (OperationCanceledException) when (cancellation.IsCancellationRequested) { return; } // Cancel() reported it.
            catch (CosServerException e) { serverException = e; }
            catch (CosClientException e) { clientException = e; }
            catch (Exception e) { clientException = new CosClientException(e.Message, e); }

            if (debugLog) Debug.WriteLine($"COSXML {Method} {Name}: {result?.GetResultInfo() ?? (clientException ?? (Exception)serverException).Message}");
            if (result is not null && Move(TaskState.Completed))
            {
                onState?.Invoke(TaskState.Completed);
                successCallback?.Invoke(result);
            }
            else if (result is null && Move(TaskState.Failed))
            {
                onState?.Invoke(TaskState.Failed);
                failCallback?.Invoke(clientException, serverException);
            }
        }

        /// <summary>Copies source to target in chunks through a temporary file, reporting progress.</summary>
        private protected void CopyFile(string source, string target, CancellationToken token, IncrementalHash hash = null)
        {
            target = Path.GetFullPath(target);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            string part = $"{target}.{Guid.NewGuid():N}.part";
            try
            {
                using (var input = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var output = new FileStream(part, FileMode.CreateNew, FileAccess.Write))
                {
                    long total = input.Length, done = 0;
                    var buffer = new byte[81920];
                    for (int read; (read = input.Read(buffer, 0, buffer.Length)) > 0;)
                    {
                        notPaused.Wait(token);
                        token.ThrowIfCancellationRequested();
                        output.Write(buffer, 0, read);
                        hash?.AppendData(buffer, 0, read);
                        progressCallback?.Invoke(done += read, total);
                    }
                    if (done == 0) progressCallback?.Invoke(0, total);
                }
                File.Move(part, target, overwrite: true);
            }
            finally
            {
                File.Delete(part);
            }
        }

        /// <summary>Completed, Failed and Cancel are final; Running only follows Waiting; Resume only follows Pause.</summary>
        private bool Move(TaskState to)
        {
            lock (gate)
            {
                bool allowed = state is not (TaskState.Completed or TaskState.Failed or TaskState.Cancel) && to switch
                {
                    TaskState.Running => state == TaskState.Waiting,
                    TaskState.Pause => state != TaskState.Pause,
                    TaskState.Resume => state == TaskState.Pause,
                    _ => true,
                };
                if (allowed) state = to;
                return allowed;
            }
        }
    }

    public sealed class COSXMLUploadTask : COSXMLTask
    {
        private string srcPath;

        public COSXMLUploadTask(string bucket, string key) : base(bucket, key)
        {
        }

        public void SetSrcPath(string srcPath) => this.srcPath = srcPath;

        internal override string Method => "PUT";

        internal override CosResult Execute(CancellationToken token)
        {
            if (string.IsNullOrEmpty(srcPath) || !File.Exists(srcPath)) throw new CosClientException($"Local file not found: {srcPath}");
            using var md5 = IncrementalHash.CreateHash(HashAlgorithmName.MD5);
            CopyFile(srcPath, LocalStore.PathOf(Bucket, Key), token, md5);
            string eTag = $"\"{Convert.ToHexStringLower(md5.GetHashAndReset())}\"";
            return new UploadTaskResult { httpCode = 200, eTag = eTag, Info = $"uploaded {srcPath} to {Name}, ETag {eTag}" };
        }

        public sealed class UploadTaskResult : CosResult
        {
            public string eTag;
        }
    }

    public sealed class COSXMLDownloadTask : COSXMLTask
    {
        private readonly string localDir, localFileName;

        public COSXMLDownloadTask(string bucket, string key, string localDir, string localFileName) : base(bucket, key) =>
            (this.localDir, this.localFileName) = (localDir, localFileName);

        internal override string Method => "GET";

        internal override CosResult Execute(CancellationToken token)
        {
            string target = Path.Combine(localDir, localFileName);
            CopyFile(LocalStore.Existing(Bucket, Key), target, token);
            return new DownloadTaskResult { httpCode = 200, Info = $"downloaded {Name} to {target}" };
        }

        public sealed class DownloadTaskResult : CosResult
        {
        }
    }

    public sealed class COSXMLCopyTask : COSXMLTask
    {
        private readonly CopySourceStruct copySource;

        public COSXMLCopyTask(string bucket, string key, CopySourceStruct copySource) : base(bucket, key) => this.copySource = copySource;

        internal override string Method => "PUT (copy)";

        internal override CosResult Execute(CancellationToken token)
        {
            if (copySource is null) throw new CosClientException("No copy source given.");
            CopyFile(LocalStore.Existing(copySource.Bucket, copySource.Key), LocalStore.PathOf(Bucket, Key), token);
            return new CopyTaskResult { httpCode = 200, Info = $"copied /{copySource.Bucket}/{copySource.Key?.TrimStart('/')} to {Name}" };
        }

        public sealed class CopyTaskResult : CosResult
        {
        }
    }
}

namespace COSXML.Network
{
    /// <summary>Objects live at &lt;store&gt;/&lt;bucket&gt;/&lt;key&gt;; the store is $COSXML_STORE, else &lt;temp&gt;/COSXML.</summary>
    internal static class LocalStore
    {
        internal static string Root => Environment.GetEnvironmentVariable("COSXML_STORE") is { Length: > 0 } store
            ? store
            : Path.Combine(Path.GetTempPath(), "COSXML");

        internal static string PathOf(string bucket, string key)
        {
            if (string.IsNullOrEmpty(bucket) || bucket.IndexOfAny(['/', '\\']) >= 0 || bucket is "." or "..") throw new CosClientException($"Invalid bucket: {bucket}");
            if (string.IsNullOrEmpty(key)) throw new CosClientException("Empty object key.");
            string bucketDir = Path.GetFullPath(Path.Combine(Root, bucket));
            string path = Path.GetFullPath(Path.Combine(bucketDir, key.TrimStart('/', '\\')));
            return path.StartsWith(bucketDir + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? path : throw new CosClientException($"Key leaves the bucket: {key}");
        }

        /// <summary>The path of an object that must exist; a 404 CosServerException when it does not.</summary>
        internal static string Existing(string bucket, string key) =>
            File.Exists(PathOf(bucket, key)) ? PathOf(bucket, key) : throw new CosServerException(404, $"NoSuchKey: /{bucket}/{key?.TrimStart('/')}");
    }
}
