namespace AlriRa.Teacher.Models.RemoteLive
{
    /// <summary>
    /// 老师发出的命令码（<see cref="LiveMessage.Code"/>，<see cref="LiveMessage.Type"/> 为 2）。
    /// 12（开启直播）与 41（学生提交答案）见于 LiveIMManager 与 AnswerCardViewModel；十位数为功能组：
    /// 1 直播、2 签到、3 举手与连麦、4 答题卡、5 禁言、6 课间休息。
    /// </summary>
    public static class CmdType
    {
        /// <summary>
        /// 屏蔽（踢出）学生，UserID 为该学生
        /// </summary>
        public const int KickOut = 2;

        /// <summary>
        /// 开启直播，UserID 为班级；也写在群公告里，供后进入的成员读取
        /// </summary>
        public const int LiveStart = 12;

        /// <summary>
        /// 下课
        /// </summary>
        public const int LiveEnd = 19;

        public const int LaunchHands = 31;

        public const int CancelHands = 32;

        /// <summary>
        /// 邀请连麦，UserID 为该学生
        /// </summary>
        public const int InviteMic = 34;

        /// <summary>
        /// 结束连麦，UserID 为该学生
        /// </summary>
        public const int EndMic = 35;

        /// <summary>
        /// 发送答题卡，Text 为答题卡（题型、选项数、答题秒数）
        /// </summary>
        public const int AnswerCard = 40;

        public const int SmsAnswerOver = 42;

        /// <summary>
        /// 禁言，UserID 为该成员
        /// </summary>
        public const int MuteOne = 51;

        public const int UnMuteOne = 52;

        /// <summary>
        /// 全员禁言，Text 为 1（禁言）或 0（解除）
        /// </summary>
        public const int MuteAll = 53;

        /// <summary>
        /// 说话策略，Text 为进入直播间后禁言的秒数与发言间隔的秒数（0 为不限）
        /// </summary>
        public const int SaySetting = 54;

        /// <summary>
        /// 课间休息，Text 为休息秒数
        /// </summary>
        public const int Rest = 61;

        public const int RestEnd = 62;
    }

    /// <summary>
    /// 签到命令（老师发出）
    /// </summary>
    public enum RoomMessageType : byte
    {
        /// <summary>
        /// 发起签到，Text 为签到秒数
        /// </summary>
        Sign = 21,
        SignEnd = 22,
    }

    /// <summary>
    /// 学生发来的命令
    /// </summary>
    public enum InsType : byte
    {
        SignedIn = 23,

        /// <summary>
        /// 举手
        /// </summary>
        Hand = 33,
    }
}
