/*
 * Three plain property bags with no logic: a live record's two times kept as strings, a mute
 * entry's id, and a device's id and name.
 */
namespace AlriRa.Student.Models.Lessoning {
    /// <summary>
    /// 直播记录：开始时间与服务器当前时间，用于计算已直播时长。
    /// </summary>
    public sealed class LiveRecord {
        public string createdTime { get; set; }

        public string currentTime { get; set; }
    }

    /// <summary>
    /// 禁言名单中的一项。
    /// </summary>
    public sealed class MuteInfo {
        public string MuteId { get; set; }
    }

    /// <summary>
    /// 音视频设备。
    /// </summary>
    public sealed class DeviceInfo {
        public string DeviceId { get; set; }

        public string DeviceName { get; set; }
    }
}
