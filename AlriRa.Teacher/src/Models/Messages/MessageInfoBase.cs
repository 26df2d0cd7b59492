/*
 * Defines the shared JSON payload of incoming messages and the model of one message category shown
 * in a list. MessageInfoBase is abstract with a protected constructor, so only derived payload
 * types are created from it. Json.NET fills their privately set values through the JsonProperty
 * names, and each derived type declares its own Type. MessageInfoModel groups MessageDataModel
 * entries under a title, icon and background, keeps the latest entry and time, and announces
 * HasUnreadMsg whenever UnReadCount changes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using AlriRa.Teacher.Entity;
using Newtonsoft.Json;

namespace AlriRa.Teacher.Models.Messages
{
    public abstract class MessageInfoBase
    {
        /// <summary>
        /// Type is abstract so each payload type supplies its own Type with its own JsonProperty.
        /// The protected setter lets the derived type or the deserializer fill it.
        /// </summary>
        [JsonProperty("type")]
        public abstract string Type { get; protected set; }

        /// <summary>
        /// These private setters are filled only through deserialization, by the JsonProperty
        /// names. Code outside this class can read the values but not change them.
        /// </summary>
        [JsonProperty("lessonId"), SuppressMessage("Style", "IDE0060:删除未使用的参数", Justification = "Used by Json deserialization.")]
        public string LessonId { get; private set; }
        [JsonProperty("lessonName"), SuppressMessage("Style", "IDE0060:删除未使用的参数", Justification = "Used by Json deserialization.")]
        public string LessonName { get; private set; }
        [JsonProperty("courseId"), SuppressMessage("Style", "IDE0060:删除未使用的参数", Justification = "Used by Json deserialization.")]
        public string CourseID { get; private set; }
        [JsonProperty("courseName"), SuppressMessage("Style", "IDE0060:删除未使用的参数", Justification = "Used by Json deserialization.")]
        public string CourseName { get; private set; }
        [JsonProperty("teacherId"), SuppressMessage("Style", "IDE0060:删除未使用的参数", Justification = "Used by Json deserialization.")]
        public string TeacherID { get; private set; }
        [JsonProperty("teacherName"), SuppressMessage("Style", "IDE0060:删除未使用的参数", Justification = "Used by Json deserialization.")]
        public string TeacherName { get; private set; }

        /// <summary>
        /// SchoolId and SchoolName have public setters and can be changed after deserialization.
        /// SystemMessageInfo declares its own read-only SchoolId and SchoolName, which hide these
        /// two when read through a SystemMessageInfo reference.
        /// </summary>
        [JsonProperty("schoolId")]
        public string SchoolId { get; set; }
        [JsonProperty("schoolName")]
        public string SchoolName { get; set; }

        /// <summary>
        /// The constructor is protected, so instances exist only as derived payload types.
        /// </summary>
        protected MessageInfoBase() { }
    }

    /// <summary>
    /// 消息集合消息类
    /// </summary>
    public class MessageInfoModel : ObservableObject
    {
        private AlriRa.QCloud.TIM.Messaging.Message axq;
        private string axr;
        private string axs;
        private string axt;
        private ImageSource axu;
        private Brush axv;
        private MessageDataModel axw;
        private bool axx;
        private DateTime? axy;
        private Action axz;

        /// <summary>
        /// 用于标记消息消息类的索引
        /// </summary>
        public AlriRa.QCloud.TIM.Messaging.Message MsgIndex
        {
            get => axq;
            set
            {
                // object.Equals uses the message type's own equality if it defines one, and
                // reference equality otherwise.
                if (Equals(axq, value))
                    return;

                axq = value;
                OnPropertyChanged(nameof(this.MsgIndex));
            }
        }

        /// <summary>
        /// 当前消息集合消息类是否有未读消息
        /// </summary>
        public bool HasUnreadMsg => !string.IsNullOrEmpty(UnReadCount);

        /// <summary>
        /// 当前消息集合消息类的未读消息数
        /// </summary>
        public string UnReadCount
        {
            get => axr;
            set
            {
                // HasUnreadMsg is true for any non-empty count text, "0" included, while null or
                // "" hides the unread mark. The comparison ignores case, and HasUnreadMsg is
                // announced first because it is derived from this value.
                if (string.Equals(axr, value, StringComparison.OrdinalIgnoreCase))
                    return;

                axr = value;
                OnPropertyChanged(nameof(this.HasUnreadMsg));
                OnPropertyChanged(nameof(UnReadCount));
            }
        }

        /// <summary>
        /// 消息类型集合的标题
        /// </summary>
        public string Title
        {
            get => axs;
            set
            {
                if (string.Equals(axs, value, StringComparison.OrdinalIgnoreCase))
                    return;

                axs = value;
                OnPropertyChanged(nameof(this.Title));
            }
        }

        /// <summary>
        /// 消息类型集合的内容标题
        /// </summary>
        public string ContentTitle
        {
            get => axt;
            set
            {
                if (string.Equals(axt, value, StringComparison.OrdinalIgnoreCase))
                    return;

                axt = value;
                OnPropertyChanged(nameof(this.ContentTitle));
            }
        }

        /// <summary>
        /// 消息集合类型的图片路径
        /// </summary>
        public ImageSource ImageUri
        {
            get => axu;
            set
            {
                if (Equals(axu, value))
                    return;

                axu = value;
                OnPropertyChanged(nameof(this.ImageUri));
            }
        }

        /// <summary>
        /// 消息集合类型栏的背景色
        /// </summary>
        public Brush Background
        {
            get => axv;
            set
            {
                if (Equals(axv, value))
                    return;

                axv = value;
                OnPropertyChanged(nameof(this.Background));
            }
        }

        /// <summary>
        /// 当前消息集合消息类的最后一条信息
        /// </summary>
        public MessageDataModel LastMsg
        {
            get => axw;
            set
            {
                if (Equals(axw, value))
                    return;

                axw = value;
                OnPropertyChanged(nameof(this.LastMsg));
            }
        }

        /// <summary>
        /// 当前消息记录是否为一条空消息记录
        /// </summary>
        public bool IsNullMessage
        {
            get => axx;
            set
            {
                if (axx == value)
                    return;

                axx = value;
                OnPropertyChanged(nameof(this.IsNullMessage));
            }
        }


        /// <summary>
        /// 当前这个消息存档最后一次收到信息的时间
        /// </summary>
        public DateTime? LastTime
        {
            get => axy;
            set
            {
                // object.Equals compares the boxed nullables: two nulls, or two times with equal
                // ticks, return early. A change between null and a time is announced.
                if (Equals(LastTime, value))
                    return;

                axy = value;
                OnPropertyChanged(nameof(this.LastTime));
            }
        }

        /// <summary>
        /// 刷新消息列表页的方法
        /// </summary>
        public Action RefreshAction
        {
            get => axz;
            set
            {
                // Delegates compare by target and method list. Assigning another delegate for the
                // same method on the same object therefore counts as no change and keeps the old
                // delegate.
                if (Equals(axz, value))
                    return;

                axz = value;
                OnPropertyChanged(nameof(this.RefreshAction));
            }
        }

        /// <summary>
        /// IdList is created once with the object and never replaced. Entries added to or removed
        /// from it raise no notification.
        /// </summary>
        public System.Collections.Generic.List<ulong> IdList { get; } = new System.Collections.Generic.List<ulong>();

        /// <summary>
        /// 消息集合类里面的各个消息集合
        /// </summary>
        public System.Collections.ObjectModel.BulkObservableCollection<MessageDataModel> MsgList { get; } = new System.Collections.ObjectModel.BulkObservableCollection<MessageDataModel>();
    }
}
