/*
 * A plain data holder without notification; a member and a chat line share this shape, with time
 * and text kept as strings.
 */
namespace AlriRa.Teacher.Models.RemoteLive
{
    /// <summary>
    /// 直播间成员；聊天列表里的一条消息也是一个成员（带发送时间与内容）。
    /// </summary>
    public sealed class MemberInfo
    {
        public string MemberId { get; set; }

        public string MemberName { get; set; }

        public string ImageAddress { get; set; }

        public string SendTime { get; set; }

        public string Message { get; set; }

        public bool IsTeacher { get; set; }
    }
}
