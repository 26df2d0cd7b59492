/*
 * A plain property bag for the credentials: the SDK app id, the user id and signature, and two
 * further ids.
 */
namespace AlriRa.Student.Models.Lessoning {
    /// <summary>
    /// 即时通信与实时音视频的登录凭证。
    /// </summary>
    public sealed class TRTCInfo {
        public uint SDKAppId { get; set; }

        public string UserId { get; set; }

        public string UserSign { get; set; }

        public int AppId { get; set; }

        public int BizId { get; set; }
    }
}
