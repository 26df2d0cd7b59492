// Stand-in for the COSXML (Tencent COS) SDK: a working local-folder store.
// This file: the server, its config builder, credentials and the HMAC helper.
using System.Security.Cryptography;
using System.Text;
using COSXML.Auth;

namespace COSXML
{
    /// <summary>The service a TransferManager talks to.</summary>
    public interface CosXml
    {
    }

    /// <summary>Holds the config and credential provider. The local store needs no credentials.</summary>
    public class CosXmlServer : CosXml
    {
        internal CosXmlConfig Config { get; }
        internal QCloudCredentialProvider CredentialProvider { get; }

        public CosXmlServer(CosXmlConfig config, QCloudCredentialProvider qcloudCredentialProvider)
        {
            Config = config ?? throw new ArgumentNullException(nameof(config));
            CredentialProvider = qcloudCredentialProvider;
        }
    }

    public sealed class CosXmlConfig
    {
        internal bool Https { get; private set; }
        internal bool DebugLog { get; private set; }
        internal int ReadWriteTimeoutMs { get; private set; }
        internal string Region { get; private set; }

        public sealed class Builder
        {
            private readonly CosXmlConfig config = new();

            public Builder IsHttps(bool isHttps) { config.Https = isHttps; return this; }
            public Builder SetDebugLog(bool debug) { config.DebugLog = debug; return this; }
            public Builder SetReadWriteTimeoutMs(int timeoutMs) { config.ReadWriteTimeoutMs = timeoutMs; return this; }
            public Builder SetRegion(string region) { config.Region = region; return this; }
            public CosXmlConfig Build() => config;
        }
    }
}

namespace COSXML.Auth
{
    public abstract class QCloudCredentials
    {
        internal string SecretId { get; }

        protected QCloudCredentials(string secretId) => SecretId = secretId;
    }

    public class SessionQCloudCredentials : QCloudCredentials
    {
        internal string SignKey { get; }
        internal string Token { get; }
        internal string KeyTime { get; }

        public SessionQCloudCredentials(string secretId, string signKey, string token, string keyTime) : base(secretId)
        {
            SignKey = signKey;
            Token = token;
            KeyTime = keyTime;
        }
    }

    public abstract class QCloudCredentialProvider
    {
        public abstract QCloudCredentials GetQCloudCredentials();
        public abstract void Refresh();
    }
}

namespace COSXML.Utils
{
    public static class DigestUtils
    {
        /// <summary>Lower-case hex of HMAC-SHA1 over content, keyed by key; each string encoded as given.</summary>
        public static string GetHamcSha1ToHexString(string content, Encoding contentEncoding, string key, Encoding keyEncoding) =>
            Convert.ToHexStringLower(HMACSHA1.HashData(keyEncoding.GetBytes(key), contentEncoding.GetBytes(content)));
    }
}
