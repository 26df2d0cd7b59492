/*
 * Holds one message for display, and raises property-change notifications so bound views refresh.
 * Each stored value has a plain setter that skips the notification when the value is unchanged,
 * comparing strings without regard to case. DateTimeString, DateTimeShort and BtnText are computed
 * on every read, so the setters of DateTime, Type and MsgType also announce them. Ids exists from
 * construction on, because the text-and-time constructor chains to the default one.
 */
using System;
using System.Collections.Generic;
using AlriRa.Teacher.Entity;

namespace AlriRa.Teacher.Models.Messages
{
    /// <summary>
    /// 消息数据模型
    /// </summary>
    public class MessageDataModel : ObservableObject
    {
        private string axd;
        private string axe;
        private string axf;
        private DateTime axg;
        private bool axh;
        private bool axi;
        private bool axj;
        private Features axk;
        private MessageType axl;
        private string axm;
        private string axn;
        private string axo;
        private string axp;

        /// <summary>
        /// 消息类型
        /// </summary>
        public string Type
        {
            get => axd;
            set
            {
                // The comparison ignores case, so changing "a" to "A" raises nothing and keeps the
                // old text. BtnText is announced as well, because its label for StudentStatus and
                // SchoolDynamic messages depends on Type.
                if (string.Equals(axd, value, StringComparison.OrdinalIgnoreCase))
                    return;

                axd = value;
                OnPropertyChanged(nameof(this.BtnText));
                OnPropertyChanged(nameof(this.Type));
            }
        }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string Content
        {
            get => axe;
            set
            {
                if (string.Equals(axe, value, StringComparison.OrdinalIgnoreCase))
                    return;

                axe = value;
                OnPropertyChanged(nameof(this.Content));
            }
        }

        /// <summary>
        /// 课程Key文本
        /// </summary>
        public string KeyText
        {
            get => axf;
            set
            {
                if (string.Equals(axf, value, StringComparison.OrdinalIgnoreCase))
                    return;

                axf = value;
                OnPropertyChanged(nameof(this.KeyText));
            }
        }

        /// <summary>
        /// 消息时间
        /// </summary>
        public DateTime DateTime
        {
            get => axg;
            set
            {
                // DateTime names both this property and the System type. Here and in the getters
                // below, the two-argument Equals and Now bind to the type's static members. Equal
                // tick values return early, so neither derived string is announced.
                if (DateTime.Equals(axg, value))
                    return;

                axg = value;
                OnPropertyChanged(nameof(this.DateTimeString));
                OnPropertyChanged(nameof(this.DateTimeShort));
                OnPropertyChanged(nameof(this.DateTime));
            }
        }


        /// <summary>
        /// 消息时间 字符串
        /// </summary>
        public string DateTimeString
        {
            get
            {
                // The date is compared with the local clock at every read. A message at 09:05
                // today reads 今日 09:05, while one from any other day shows year, month, day and
                // time. Only the DateTime setter announces this value, so a bound view re-reads it
                // only when the time is set again.
                if (DateTime.Date != DateTime.Now.Date)
                    return $"{DateTime:yyyy-MM-dd HH:mm}";

                return $"今日 {DateTime:HH:mm}";
            }
        }

        /// <summary>
        /// 消息时间 字符串
        /// </summary>
        public string DateTimeShort
        {
            get
            {
                // The same rule in shorter form. Today gives only hour and minute, such as 14:30,
                // and any other day gives month and day with the Chinese month and day markers.
                if (DateTime.Date != DateTime.Now.Date)
                    return $"{DateTime:MM月dd日}";

                return $"{DateTime:HH:mm}";
            }
        }

        /// <summary>
        /// 是否是上条消息的同一日期
        /// </summary>
        public bool IsSamePreviousDate
        {
            get => axh;
            set
            {
                if (axh == value)
                    return;

                axh = value;
                OnPropertyChanged(nameof(this.IsSamePreviousDate));
            }
        }

        /// <summary>
        /// 消息是否已读
        /// </summary>
        public bool IsReaded
        {
            get => axi;
            set
            {
                if (axi == value)
                    return;

                axi = value;
                OnPropertyChanged(nameof(this.IsReaded));
            }
        }

        /// <summary>
        /// 是否需要跳转
        /// </summary>
        public bool NeedJump
        {
            get => axj;
            set
            {
                if (axj == value)
                    return;

                axj = value;
                OnPropertyChanged(nameof(this.NeedJump));
            }
        }

        /// <summary>
        /// 需要跳转的地方
        /// </summary>
        public Features JumpTo
        {
            get => axk;
            set
            {
                if (axk == value)
                    return;

                axk = value;
                OnPropertyChanged(nameof(this.JumpTo));
            }
        }

        /// <summary>
        /// 消息类型
        /// </summary>
        public MessageType MsgType
        {
            get => axl;
            set
            {
                if (axl == value)
                    return;

                axl = value;
                // BtnText is announced alongside MsgType because it is derived from it.
                OnPropertyChanged(nameof(this.BtnText));
                OnPropertyChanged(nameof(this.MsgType));
            }
        }

        /// <summary>
        /// 课程id
        /// </summary>
        public string CourseId
        {
            get => axm;
            set
            {
                if (string.Equals(axm, value, StringComparison.OrdinalIgnoreCase))
                    return;

                axm = value;
                OnPropertyChanged(nameof(this.CourseId));
            }
        }

        /// <summary>
        /// 检测id
        /// </summary>
        public string TestingId
        {
            get => axn;
            set
            {
                if (string.Equals(axn, value, StringComparison.OrdinalIgnoreCase))
                    return;

                axn = value;
                OnPropertyChanged(nameof(this.TestingId));
            }
        }

        /// <summary>
        /// 学生id
        /// </summary>
        public string StudentId
        {
            get => axo;
            set
            {
                if (string.Equals(axo, value, StringComparison.OrdinalIgnoreCase))
                    return;

                axo = value;
                OnPropertyChanged(nameof(this.StudentId));
            }
        }

        /// <summary>
        /// 学校id
        /// </summary>
        public string SchoolId
        {
            get => axp;
            set
            {
                if (string.Equals(axp, value, StringComparison.OrdinalIgnoreCase))
                    return;

                axp = value;
                OnPropertyChanged(nameof(this.SchoolId));
            }
        }

        /// <summary>
        /// 用于右下角查看详情的按钮文本
        /// </summary>
        public string BtnText
        {
            get
            {
                // The label is chosen from MsgType first. For two kinds it is then refined by the
                // Type string. A StudentStatus message with Type "5" gets 报名验证 and any other Type
                // gets 查看报名. A SchoolDynamic message with Type "0" gets 进入学堂 and any other Type
                // gets 立即查看. Any MsgType not listed yields an empty string.
                switch (MsgType)
                {
                    case MessageType.ClassAssistant:
                        return "进入课程 >>";
                    case MessageType.StudentStatus:
                        return Type == "5" ? "报名验证 >>" : "查看报名 >>";
                    case MessageType.CourseTest:
                        return "检测批阅 >>";
                    case MessageType.SchoolDynamic:
                        return Type == "0" ? "进入学堂 >>" : "立即查看 >>";
                    case MessageType.SystemMsg:
                        return "查看原因 >>";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// 此消息涵盖的各个相同类消息的MsgIndex记录
        /// </summary>
        public List<ulong> Ids { get; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public MessageDataModel()
        {
            // Ids is created here so it is never null. The list itself raises no change
            // notifications, so views bound to it do not see additions.
            Ids = new List<ulong>();
        }

        /// <summary>
        /// This constructor chains to the default one so Ids exists. It then assigns through the
        /// setters, which announce Content and the date texts unless a value equals its initial
        /// default.
        /// </summary>
        public MessageDataModel(string text, DateTime serverTime) : this()
        {
            this.Content = text;
            this.DateTime = serverTime;
        }
    }
}
