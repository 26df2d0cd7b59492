// Stand-in for the COSXML (Tencent COS) SDK: a working local-folder store.
// This file: requests, results, exceptions and the copy-source tag.
namespace COSXML.Model
{
    /// <summary>The request a task is about to run, handed to COSXMLTask.onInternalHandle.</summary>
    public class CosRequest
    {
        internal string Method { get; }
        internal string Path { get; }

        internal CosRequest(string method, string path) => (Method, Path) = (method, path);
    }

    public class CosResult
    {
        public int httpCode;

        internal string Info { get; init; }

        public string GetResultInfo() => $"{httpCode} {Info}";
    }
}

namespace COSXML.Model.Tag
{
    /// <summary>Where a copy reads from. Only bucket and key are used by the local store.</summary>
    public sealed class CopySourceStruct
    {
        internal string AppId { get; }
        internal string Bucket { get; }
        internal string Region { get; }
        internal string Key { get; }

        public CopySourceStruct(string appid, string bucket, string region, string key) =>
            (AppId, Bucket, Region, Key) = (appid, bucket, region, key);
    }
}

namespace COSXML.CosException
{
    /// <summary>A failure on this side: bad arguments, a missing local file, an I/O error.</summary>
    public class CosClientException : Exception
    {
        public CosClientException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    /// <summary>A failure the store reports, with an HTTP-style status code (404: no such object).</summary>
    public class CosServerException : Exception
    {
        public int statusCode;

        public CosServerException(int statusCode, string message) : base(message) => this.statusCode = statusCode;
    }
}
