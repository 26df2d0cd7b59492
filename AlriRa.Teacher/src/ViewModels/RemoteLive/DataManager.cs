using System.Collections.Generic;
using AlriRa.Student.Models.Lessoning;
using ManageLiteAV;

namespace AlriRa.Teacher.ViewModels.RemoteLive
{
    /// <summary>
    /// 直播间的共享数据：房间（课节）、本人、主讲与老师们，以及实时音视频。
    /// </summary>
    internal sealed class DataManager
    {
        public static DataManager Instance { get; } = new DataManager();

        private DataManager()
        {
        }

        /// <summary>
        /// 房间号，即课节 Id，也是即时通信的群 Id
        /// </summary>
        public string roomId { get; set; }

        public string userId { get; set; }

        public uint SDKAppId { get; set; }

        public string UserSig { get; set; }

        /// <summary>
        /// 群主（主讲老师）
        /// </summary>
        public string MainTeacherId { get; set; }

        /// <summary>
        /// 群名片为 admin 或 normal 的成员
        /// </summary>
        public List<string> TeacherIds { get; set; }

        /// <summary>
        /// 实时音视频（共享实例）
        /// </summary>
        public ITRTCCloud trtcCloud => ITRTCCloud.getTRTCShareInstance();

        /// <summary>
        /// 取用后台签发的凭证
        /// </summary>
        public void Upgrade(TRTCInfo info)
        {
            SDKAppId = info.SDKAppId;
            userId = info.UserId;
            UserSig = info.UserSign;
        }
    }
}
