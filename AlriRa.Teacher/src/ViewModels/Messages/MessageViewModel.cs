/*
 * Keeps the teacher's notice tabs filled from instant-messaging traffic. At construction it
 * registers handlers on TIManager's conversation and message events and starts a login that uses a
 * credential fetched from the gateway. The handlers collect one-to-one (C2C) conversation ids into
 * a locked set shared with OnSelected. Selecting a tab, or receiving a new C2C message, reads
 * every known conversation, keeps only the notices of that tab's type, and rewrites the tab
 * through Fill. ShowCommand either navigates the browser module or shows a notice in the popup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using AlriRa.ComponentModel;
using AlriRa.Logger;
using AlriRa.QCloud.TIM;
using AlriRa.QCloud.TIM.Conversation;
using AlriRa.QCloud.TIM.Messaging;
using AlriRa.Student.Models.Lessoning;
using AlriRa.Teacher.Models.Messages;
using AlriRa.Teacher.Models;
using AlriRa.Teacher.Net.Http;
using Prism.Commands;

namespace AlriRa.Teacher.ViewModels.Messages
{
    /// <summary>
    /// 消息模块的视图模型：登录即时通信，按页签（学生动态、学堂动态、系统消息）载入收到的通知。
    /// </summary>
    public sealed class MessageViewModel : ViewModelBase
    {
        /// <summary>
        /// 通知所在的单聊会话（由即时通信的会话与消息事件得知）
        /// </summary>
        private readonly HashSet<string> conversations = new HashSet<string>();

        /// <summary>
        /// -1 means no tab has been loaded yet. OnSelected rejects it, so a message that arrives
        /// before any tab is selected reloads nothing.
        /// </summary>
        private int selectedIndex = -1;

        /// <summary>
        /// 页签，每类通知一个
        /// </summary>
        public ReadOnlyCollection<MessageInfoModel> Tabs { get; }

        /// <summary>
        /// 载入指定页签（索引）的通知
        /// </summary>
        public DelegateCommand<int?> SelectedCommand { get; }

        /// <summary>
        /// 在弹出框中查看一条通知
        /// </summary>
        public DelegateCommand<MessageDataModel> ShowCommand { get; }

        private MessageDataModel selectedMessage;
        /// <summary>
        /// 弹出框中的通知
        /// </summary>
        public MessageDataModel SelectedMessage
        {
            get => selectedMessage;
            set
            {
                // Returning early on an equal value avoids raising PropertyChanged when nothing
                // changed.
                if (Equals(selectedMessage, value))
                    return;
                selectedMessage = value;
                OnPropertyChanged();
            }
        }

        private bool isPopOpen;
        /// <summary>
        /// 弹出框是否打开
        /// </summary>
        public bool IsPopOpen
        {
            get => isPopOpen;
            set
            {
                if (isPopOpen == value)
                    return;
                isPopOpen = value;
                OnPropertyChanged();
            }
        }

        public MessageViewModel()
        {
            // Tabs are built in TabTypes order, so tab i always shows notices of TabTypes[i]. The
            // title falls back to the enum name when the type has no description.
            Tabs = new ReadOnlyCollection<MessageInfoModel>(TabTypes
                .Select(type => new MessageInfoModel { Title = type.ToDescription() ?? type.ToString() })
                .ToArray());
            // A null index becomes -1, which OnSelected ignores.
            SelectedCommand = new DelegateCommand<int?>(index => OnSelected(index ?? -1));
            ShowCommand = new DelegateCommand<MessageDataModel>(message =>
            {
                // A notice that jumps never opens the popup. It passes SchoolId when the target is
                // the school page and CourseId otherwise.
                if (message is { NeedJump: true })
                {
                    // The page is in the browser module, which 学堂 shows.
                    if (Application.Current.Windows.OfType<MainWindow>().FirstOrDefault() is MainWindow main)
                        main.SelectedSidebar = main.Sidebars.First(sidebar => sidebar.Feature == Features.School);
                    _ = Views.Preparing.ChromiumView.GoToAsync(message.JumpTo, message.JumpTo == Features.School ? message.SchoolId : message.CourseId);
                    return;
                }
                SelectedMessage = message;
                // A null message clears SelectedMessage and closes the popup.
                IsPopOpen = message is not null;
            });

            // Only C2C conversations are recorded. Group conversations are never read for notices.
            TIManager.ConversationChanged += (_, e) => AddConversations(e.Where(conv => conv.Type == ConvType.C2C).Select(conv => conv.ID));
            TIManager.MessageReceived += (_, e) =>
            {
                // A new notice (a C2C message) reloads the page being shown; group traffic, such as
                // a class's chat, does not.
                var notices = e.Where(message => message.ConvType == ConvType.C2C).Select(message => message.ConvID).ToList();
                if (notices.Count > 0)
                {
                    AddConversations(notices);
                    // The reload is queued on the dispatcher so OnSelected and Fill run on its
                    // thread. It reloads whichever tab selectedIndex names.
                    Dispatcher.BeginInvoke(new Action(() => OnSelected(selectedIndex)));
                }
            };

            // LoginAsync is async void. The constructor returns before login finishes, and login
            // failures are only logged inside it.
            LoginAsync();
        }

        /// <summary>
        /// 页签对应的通知类别，按页签的顺序
        /// </summary>
        private static readonly MessageType[] TabTypes = { MessageType.StudentStatus, MessageType.SchoolDynamic, MessageType.SystemMsg };

        /// <summary>
        /// There is no bounds check here, so callers must pass 0 to 2.
        /// </summary>
        internal static MessageType GetMessageType(int index) => TabTypes[index];

        /// <summary>
        /// selectedIndex is set before the awaits, so a reload triggered by an incoming message
        /// targets this tab.
        /// </summary>
        private async void OnSelected(int index)
        {
            if (index < 0 || index >= Tabs.Count)
                return;
            selectedIndex = index;

            MessageType type = GetMessageType(index);
            var messages = new List<Message>();
            string[] ids;
            // The ids are copied under the lock, so event handlers can add conversations during
            // the awaits without changing the set being enumerated.
            lock (conversations)
                ids = conversations.ToArray();
            foreach (string id in ids)
            {
                try
                {
                    // ConfigureAwait(true) resumes on the captured context, so Fill later updates
                    // the tab's collections on that same context.
                    var page = await TIManager.GetMessagesAsync(id, ConvType.C2C, new GetMessagesParameter()).ConfigureAwait(true);
                    messages.AddRange(page);
                    // The page being read marks the conversation read up to its newest message.
                    if (page.Count > 0)
                        _ = TIManager.ReportReadedAsync(id, ConvType.C2C, page[0]);
                }
                catch (Exception ex)
                {
                    // A failing conversation is logged and skipped, and the others still fill the
                    // tab.
                    Log.Warn($"获取会话“{id}”的消息时产生异常：", ex);
                }
            }

            Fill(Tabs[index], type, messages);
        }

        /// <summary>
        /// 将收到的消息中属于 <paramref name="type"/> 类的通知（新的在前）填入页签。
        /// </summary>
        internal static void Fill(MessageInfoModel tab, MessageType type, IEnumerable<Message> messages)
        {
            // Messages for which Read returns null are dropped. The rest are ordered newest first
            // by the notice's DateTime.
            var list = messages
                .Select(message => (message, model: Read(message, type)))
                .Where(item => item.model is not null)
                .OrderByDescending(item => item.model.DateTime)
                .ToList();

            // The loop starts at 1, so the first notice keeps its default flag. For notices dated
            // the 5th at 10:00, the 5th at 08:00 and the 4th, the second gets true and the third
            // gets false.
            for (int i = 1; i < list.Count; i++)
                list[i].model.IsSamePreviousDate = list[i].model.DateTime.Date == list[i - 1].model.DateTime.Date;

            tab.MsgList.Reset(list.Select(item => item.model));
            tab.IdList.Clear();
            tab.IdList.AddRange(list.Select(item => item.message.ID));
            // The oldest notice read marks where an earlier page would start.
            tab.MsgIndex = list.Count > 0 ? list[^1].message : null;
            tab.LastMsg = list.Count > 0 ? list[0].model : null;
            tab.LastTime = tab.LastMsg?.DateTime;
            tab.IsNullMessage = list.Count == 0;
            int unread = list.Count(item => !item.model.IsReaded);
            // The unread count is stored as text, or as null when nothing is unread. For example,
            // 3 unread notices give "3".
            tab.UnReadCount = unread > 0 ? unread.ToString() : null;
        }

        /// <summary>
        /// 读出消息中 <paramref name="type"/> 类的通知；不是这类通知时返回 null。
        /// </summary>
        internal static MessageDataModel Read(Message message, MessageType type)
        {
            // A message with null Elems has no text elements, so Read returns null for it.
            foreach (var text in message.Elems?.OfType<TextElem>() ?? Enumerable.Empty<TextElem>())
            {
                // Each tab type tries to parse the text as its own payload shape. A failed parse,
                // or a null result, gives null.
                MessageDataModel model = type switch
                {
                    MessageType.StudentStatus => text.TryParse(out StudentStatusMessage student) && student is not null ? ToDataModel(message, student) : null,
                    MessageType.SchoolDynamic => text.TryParse(out SchoolDynamicMessage school) && school is not null ? ToDataModel(message, school) : null,
                    MessageType.SystemMsg => text.TryParse(out SystemMessage system) && system is not null ? ToDataModel(message, system) : null,
                    _ => null,
                };
                // A text can parse as the requested shape yet declare a different MsgType. Such a
                // text is skipped and the next element is tried.
                if (model is not null && model.MsgType == type)
                    return model;
            }
            return null;
        }

        private static MessageDataModel ToDataModel<T>(Message message, MessageBase<T> notice) where T : MessageInfoBase
        {
            // The notice's Content and the message's ServerTime become the model's text and time.
            var model = new MessageDataModel(notice.Content, message.ServerTime)
            {
                MsgType = notice.MsgType,
                Type = notice.Data?.Type,
                // A system notice's school is in its own SchoolName/SchoolId, which hide the base ones.
                KeyText = notice.Data?.CourseName ?? (notice.Data as SystemMessageInfo)?.SchoolName ?? notice.Data?.SchoolName,
                CourseId = notice.Data?.CourseID,
                SchoolId = (notice.Data as SystemMessageInfo)?.SchoolId ?? notice.Data?.SchoolId,
                StudentId = (notice.Data as StudentStatusMessageInfo)?.StudentID,
                IsReaded = message.IsRead || message.IsFromSelf,
                // "进入学堂 >>" opens the school page, "查看报名 >>" the course's page.
                NeedJump = (notice.MsgType, notice.Data?.Type) is (MessageType.SchoolDynamic, "0") or (MessageType.StudentStatus, not "5"),
                JumpTo = notice.MsgType == MessageType.SchoolDynamic ? Features.School : Features.Curriculum,
            };
            // Ids starts with just this message's id.
            model.Ids.Add(message.ID);
            return model;
        }

        private void AddConversations(IEnumerable<string> ids)
        {
            lock (conversations)
            {
                // Null ids are skipped, and the HashSet ignores duplicates.
                foreach (string id in ids.Where(id => id is not null))
                    conversations.Add(id);
            }
        }

        /// <summary>
        /// 以后台签发的凭证登录即时通信（通知经由即时通信送达）。
        /// </summary>
        private static async void LoginAsync()
        {
            try
            {
                // ConfigureAwait(false) is used because nothing after this touches the UI.
                var result = await App.Gateway.GetAsync<TRTCInfo>(URLs.Live.GetUserSig).ConfigureAwait(false);
                // Login stops when the request failed or its Data is not a TRTCInfo.
                if (!result.IsSuccess || result.Data is not TRTCInfo credential)
                {
                    Log.Warn($"获取即时通信凭证时发生错误：{result}");
                    return;
                }
                if (!await TIManager.LoginAsync(credential.SDKAppId, credential.UserId, credential.UserSign).ConfigureAwait(false))
                {
                    Log.Warn("登录即时通信失败");
                }
            }
            catch (Exception ex)
            {
                Log.Warn("登录即时通信时产生异常：", ex);
            }
        }
    }
}
