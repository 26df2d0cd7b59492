namespace AlriRa.Live.Messenger
{
    /// <summary>
    /// Values are grouped in blocks of 256. A block opens at its base, for example 768, and its
    /// closing code is base + 255, for example 1023. New codes in a block must stay between those
    /// two values.
    /// </summary>
    public enum OpCode
    {
        文本消息 = 0,
        管控 = 1,

        关闭直播间通知 = 90,
        关闭直播间 = 91,
        挤出直播间 = 92,

        开始直播 = 256,
        离开 = 257,
        身份 = 258,
        切换模式 = 260,
        重新连接 = 261,
        结束直播 = 511,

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

        发起签到 = 768,
        签到 = 769,
        结束签到 = 1023,

        发起举手 = 1024,
        举手 = 1025,
        结束举手 = 1279,

        发起连麦 = 1280,
        同意连麦 = 1281,
        拒绝连麦 = 1282,
        结束连麦 = 1535,

        发送答题卡 = 1536,
        提交答题卡 = 1537,
        结束答题卡 = 1791,

        发起抢答 = 1792,
        抢答 = 1793,
        抢答结果 = 1794,
        结束抢答 = 2047,

        发起投票 = 2048,
        投票 = 2049,
        结束投票 = 2303,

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
        /// <summary>
        /// The gaps before 2320 and 2336 are fixed wire values. Do not renumber to close them.
        /// </summary>
        拒绝打开摄像头 = 2320,
        摄像头或麦克风授权失败 = 2336,
        下台 = 2559,

        /// <summary>
        /// 4096 starts a separate block of codes that ends at 4351.
        /// </summary>
        开始会议 = 4096,
        移出会议 = 4097,
        离开会议 = 4098,
        加入会议 = 4099,
        结束会议 = 4351
    }
}
