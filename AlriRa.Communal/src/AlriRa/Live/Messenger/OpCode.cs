/*
 * Command codes for live-session messages. Most are grouped in blocks of 256, where a block's
 * first value opens an activity and first plus 255 ends it: 1024 opens one and 1279 ends it.
 */
namespace AlriRa.Live.Messenger
{
    /// <summary>
    /// Many members share a value with another name. Enum.ToString on such a value may return any
    /// of the names that share it, so compare values rather than names.
    /// </summary>
    public enum OpCode
    {
        文本消息 = 0,
        管控 = 1,
        /// <summary>
        /// The Student client's names: where a member here is the same command, the name takes
        /// its value (the wire value stays); 链接失效, 客户端开始上课, 客户端点击开始直播 and
        /// 客户端签到成功 are commands of their own, numbered in their blocks.
        /// </summary>
        通知 = 管控,

        /// <summary>
        /// These four values lie below the 256-wide blocks.
        /// </summary>
        关闭直播间通知 = 90,
        关闭直播间 = 91,
        挤出直播间 = 92,
        链接失效 = 93,
        强制退出 = 关闭直播间,
        强制下线 = 挤出直播间,

        开始直播 = 256,
        离开 = 257,
        身份 = 258,
        切换模式 = 260,
        重新连接 = 261,
        客户端开始上课 = 262,
        客户端点击开始直播 = 263,
        开始上课 = 开始直播,
        客户端刷新 = 重新连接,
        结束直播 = 511,
        下课 = 结束直播,

        拉黑学生 = 512,
        解除拉黑 = 513,
        全部禁言 = 514,
        全部解禁 = 515,
        单个禁言 = 516,
        单个解禁 = 517,
        开启进入直播间发言 = 518,
        解除进入直播间发言 = 519,
        开启间隔时间发言 = 520,
        解除间隔时间发言 = 521,
        踢出课堂 = 拉黑学生,
        禁言 = 单个禁言,
        取消禁言 = 单个解禁,
        进入教室禁言 = 开启进入直播间发言,
        取消教室禁言 = 解除进入直播间发言,
        发言钟 = 开启间隔时间发言,
        关闭发言钟 = 解除间隔时间发言,

        发起签到 = 768,
        签到 = 769,
        客户端签到成功 = 770,
        客户端签到 = 签到,
        结束签到 = 1023,

        发起举手 = 1024,
        举手 = 1025,
        结束举手 = 1279,
        老师开启举手 = 发起举手,
        客户端询问是否向老师举手 = 举手,
        老师取消举手 = 结束举手,

        发起连麦 = 1280,
        同意连麦 = 1281,
        拒绝连麦 = 1282,
        结束连麦 = 1535,
        老师了解并邀请连麦 = 发起连麦,
        客户端下麦 = 结束连麦,

        发送答题卡 = 1536,
        提交答题卡 = 1537,
        结束答题卡 = 1791,
        客户端开启抢答 = 发送答题卡,
        Trtc_S_Question_Submit = 提交答题卡,
        客户端结束抢答 = 结束答题卡,

        发起抢答 = 1792,
        抢答 = 1793,
        抢答结果 = 1794,
        结束抢答 = 2047,

        发起投票 = 2048,
        投票 = 2049,
        结束投票 = 2303,

        /// <summary>
        /// Values in this block are not consecutive: 2320 and 2336 follow 2313, and the end is
        /// still 2559.
        /// </summary>
        上台 = 2304,
        关闭麦克风 = 2305,
        打开麦克风 = 2306,
        关闭摄像头 = 2307,
        打开摄像头 = 2308,
        同意上台 = 2309,
        拒绝上台 = 2310,
        同意打开麦克风 = 2311,
        拒绝打开麦克风 = 2312,
        同意打开摄像头 = 2313,
        拒绝打开摄像头 = 2320,
        摄像头或麦克风授权失败 = 2336,
        下台 = 2559,

        /// <summary>
        /// Nothing uses 2560 to 4095; this block runs from 4096 to 4351.
        /// </summary>
        开始会议 = 4096,
        移出会议 = 4097,
        离开会议 = 4098,
        加入会议 = 4099,
        结束会议 = 4351
    }
}
