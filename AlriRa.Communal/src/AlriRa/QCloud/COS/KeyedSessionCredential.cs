/*
 * Holds a temporary COS session credential read from JSON, together with the object key it is used
 * for. It converts implicitly into the SDK's session credentials and into a ready TransferManager.
 * The TransferManager conversion wraps this instance in a nested provider, so every signing
 * request reads the same stored secret, token and time window.
 */
using COSXML;
using COSXML.Auth;
using COSXML.Network;
using COSXML.Transfer;
using COSXML.Utils;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Text;

namespace AlriRa.QCloud.COS
{
    [DebuggerDisplay("Region: {Region}, Bucket: {Bucket}, SecretID: {SecretID}, SecretKey: {SecretKey}")]
    public class KeyedSessionCredential
    {
        /// <summary>
        /// Object key that Url and the tasks built from this credential address.
        /// </summary>
        public string Key { get; }

        public string Url => $"https://{Bucket}.cos.{Region}.myqcloud.com/{Key}";

        [JsonProperty("region")]
        public virtual string Region { get; private set; }

        [JsonProperty("bucket")]
        public virtual string Bucket { get; private set; }

        [JsonProperty("tmpSecretId")]
        public virtual string SecretID { get; private set; }

        [JsonProperty("tmpSecretKey")]
        public virtual string SecretKey { get; private set; }

        [JsonProperty("sessionToken")]
        public virtual string SessionToken { get; private set; }

        [JsonProperty("startTime")]
        public virtual int StartTime { get; private set; }

        [JsonProperty("expiredTime")]
        public virtual int ExpiredTime { get; private set; }

        public KeyedSessionCredential(string key)
        {
            Key = key;
        }

        /// <summary>
        /// The key time is "StartTime;ExpiredTime", e.g. "100;200" for start 100 and expiry 200.
        /// The signing key is the HMAC-SHA1 hex digest of that string keyed with SecretKey, and the
        /// key time string is passed along unchanged.
        /// </summary>
        public static implicit operator SessionQCloudCredentials(KeyedSessionCredential credential)
        {
            return new SessionQCloudCredentials(
                credential.SecretID,
                DigestUtils.GetHamcSha1ToHexString($"{credential.StartTime};{credential.ExpiredTime}", Encoding.UTF8, credential.SecretKey, Encoding.UTF8),
                credential.SessionToken,
                $"{credential.StartTime};{credential.ExpiredTime}");
        }

        public static implicit operator TransferManager(KeyedSessionCredential credential)
        {
            // Each conversion builds a new client and manager: HTTPS, SDK debug logging only while
            // a debugger is attached, an int.MaxValue millisecond read/write timeout, and the
            // credential's region.
            return new TransferManager(
                new CosXmlServer(
                    new CosXmlConfig.Builder()
                        .IsHttps(true)
                        .SetDebugLog(Debugger.IsAttached)
                        .SetReadWriteTimeoutMs(int.MaxValue)
                        .SetRegion(credential.Region)
                        .Build(),
                    new SessionQCloudCredentialProvider(credential)),
                new TransferConfig());
        }

        private sealed class SessionQCloudCredentialProvider : QCloudCredentialProvider
        {
            private readonly KeyedSessionCredential credential;

            public SessionQCloudCredentialProvider(KeyedSessionCredential credential)
            {
                this.credential = credential;
            }

            public override QCloudCredentials GetQCloudCredentials()
            {
                return credential;
            }

            /// <summary>
            /// Refresh throws, so the values stored at deserialisation are the only ones the
            /// provider can offer.
            /// </summary>
            public override void Refresh()
            {
                throw new NotSupportedException();
            }
        }
    }
}
