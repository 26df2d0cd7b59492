namespace AlriRa.Teacher.Models.RemoteLive
{
    /// <summary>
    /// 直播间的群消息：<see cref="ViewModels.RemoteLive.LiveIMManager"/> 把它序列化为文本元素收发，
    /// 群公告里是它的列表。
    /// </summary>
    public sealed class LiveMessage
    {
        /// <summary>
        /// 1 普通消息，2 命令消息
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 命令码（<see cref="CmdType"/>、<see cref="RoomMessageType"/>、<see cref="InsType"/>）
        /// </summary>
        public int Code { get; set; }

        public bool IsTeacher { get; set; }

        public string Name { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// 命令所指的学生（或班级）Id
        /// </summary>
        public string UserID { get; set; }
    }
}
