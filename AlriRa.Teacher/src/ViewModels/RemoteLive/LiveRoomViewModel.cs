/*
 * Shared base for the presenting teacher's room and the assistant's room. EnterAsync stores
 * credentials in the DataManager singleton, attaches four LiveIMManager handlers, joins the group
 * and fills the member, mute and block lists and the playback address. Leave detaches those
 * handlers and releases the manager, so each EnterAsync is meant to be matched by one Leave.
 * Incoming IM events are queued through Dispatcher.BeginInvoke, so collection changes and
 * OnCommand run on the dispatcher thread. Mute, unmute and block call the gateway first, and only
 * on success broadcast a command message and update the local lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using AlriRa.ComponentModel;
using AlriRa.Logger;
using AlriRa.Student.Models.Lessoning;
using AlriRa.Teacher.Models;
using AlriRa.Teacher.Models.RemoteLive;
using AlriRa.Teacher.Models.Teaching;
using AlriRa.Teacher.Net.Http;
using AlriRa.Teacher.Views.Teaching.Remotely;
using AlriRa.Windows.Controls;
using AlriRa.Windows.Input;
using Newtonsoft.Json.Linq;

namespace AlriRa.Teacher.ViewModels.RemoteLive
{
    /// <summary>
    /// 直播间（远程授课与助教共用）：进入与离开、成员与聊天、禁言与屏蔽。
    /// </summary>
    public abstract class LiveRoomViewModel : ViewModelBase
    {
        /// <summary>
        /// Assigned in EnterAsync and used as the owner of every dialog opened from here. It stays
        /// null until then.
        /// </summary>
        protected Window Window { get; private set; }

        /// <summary>
        /// Set from the lesson in EnterAsync and mirrored into DataManager.roomId. Every gateway
        /// request in this class sends it as the lesson key.
        /// </summary>
        protected string LessonId { get; private set; }

        /// <summary>
        /// 直播的播放地址（Live.GetCDNAddress）
        /// </summary>
        protected string CDNAddress { get; private set; }

        /// <summary>
        /// 成员列表
        /// </summary>
        public ObservableCollection<MemberInfo> Members { get; } = new ObservableCollection<MemberInfo>();

        /// <summary>
        /// 聊天列表
        /// </summary>
        public ObservableCollection<MemberInfo> Messages { get; } = new ObservableCollection<MemberInfo>();

        /// <summary>
        /// 禁言列表
        /// </summary>
        public ObservableCollection<MemberInfo> MuteList { get; } = new ObservableCollection<MemberInfo>();

        /// <summary>
        /// 屏蔽（踢出）列表
        /// </summary>
        public ObservableCollection<StudentInfo> BlockList { get; } = new ObservableCollection<StudentInfo>();

        private MemberInfo selectedMember;
        /// <summary>
        /// 当前成员：<see cref="MuteMember"/> 作用于它
        /// </summary>
        public MemberInfo SelectedMember
        {
            get { return selectedMember; }
            set
            {
                // Reference comparison, so assigning the same instance raises no PropertyChanged.
                if (selectedMember == value) return;
                selectedMember = value;
                OnPropertyChanged(nameof(SelectedMember));
            }
        }

        private string messageText;
        /// <summary>
        /// 待发送的聊天内容
        /// </summary>
        public string MessageText
        {
            get { return messageText; }
            set
            {
                // Ordinal equality treats two nulls as equal, so clearing an already null text
                // raises nothing.
                if (string.Equals(messageText, value, StringComparison.Ordinal)) return;
                messageText = value;
                OnPropertyChanged(nameof(MessageText));
            }
        }

        public RelayCommand SendMessageCommand { get; }

        /// <summary>
        /// 打开工具（<see cref="OperatorType"/>）
        /// </summary>
        public RelayCommand<OperatorType> OperateCommand { get; }

        protected LiveRoomViewModel()
        {
            // OperateCommand wraps the virtual Operate, so the command runs the most derived
            // override.
            SendMessageCommand = new RelayCommand(SendMessage);
            OperateCommand = new RelayCommand<OperatorType>(Operate);
        }

        /// <summary>
        /// 进入直播间：取凭证，进入（主讲为创建）即时通信群，载入成员、禁言与屏蔽列表和播放地址。
        /// </summary>
        /// <param name="isMain">是否为主讲老师（群主，群名片 admin；助教为 normal）</param>
        protected async Task EnterAsync(Window window, LessonInfo lessonInfo, bool isMain)
        {
            Window = window;
            LessonId = lessonInfo.LessonID;
            DataManager.Instance.roomId = LessonId;

            // A failed credential request is only logged and entering goes on. DataManager then
            // keeps whatever credentials it held before. ConfigureAwait(true) keeps the
            // continuations on the UI thread, so the collections below are changed directly.
            var sig = await App.Gateway.GetAsync<TRTCInfo>(URLs.Live.GetUserSig).ConfigureAwait(true);
            if (sig.IsSuccess && sig.Data is not null)
            {
                DataManager.Instance.Upgrade(sig.Data);
            }
            else
            {
                Log<Default>.Error("获取直播凭证失败:" + sig.Message);
            }
            // The teacher's name for the chat (the personal center fills it only when opened).
            var info = await App.Gateway.GetAsync<JObject>(URLs.User.GetBaseInfo).ConfigureAwait(true);
            // If the request fails or carries no nickname, Data or the value is null and the
            // previous nickname stays.
            UserInfo.TeacherNickName = info.Data?.Value<string>("nickname") ?? UserInfo.TeacherNickName;

            // Handlers are attached before the group is created and joined. Leave removes these
            // same four.
            LiveIMManager.RecvNewMsgEvent += LiveIMManager_RecvNewMsgEvent;
            LiveIMManager.RecvCmdMsgEvent += LiveIMManager_RecvCmdMsgEvent;
            LiveIMManager.AddMemberEvent += LiveIMManager_AddMemberEvent;
            LiveIMManager.RemoveMemberEvent += LiveIMManager_RemoveMemberEvent;
            // The argument is true for the assistant and false for the main teacher.
            LiveIMManager.Create(!isMain);
            List<MemberInfo> members = await LiveIMManager.JoinGroupAsync().ConfigureAwait(true);
            // The name card call is not awaited and runs on in the background. Teachers are
            // recognised by this card value through DataManager.TeacherIds.
            LiveIMManager.ModifyGroupNameCardAsync(isMain ? "admin" : "normal");
            // A null member list is treated as empty. AddMember drops ids that are already
            // present.
            foreach (var member in members ?? new List<MemberInfo>())
            {
                AddMember(member);
            }

            var mutes = await App.Gateway.PostAsync<List<MuteInfo>>(URLs.Live.GetMuteList, new { lessonId = LessonId }).ConfigureAwait(true);
            foreach (var mute in mutes.Data ?? new List<MuteInfo>())
            {
                // A muted id reuses the Members instance when that member is present, so both
                // lists show the same object. Otherwise a placeholder holding only MemberId is
                // added.
                MuteList.Add(Members.FirstOrDefault(x => x.MemberId == mute.MuteId) ?? new MemberInfo { MemberId = mute.MuteId });
            }
            var blocks = await App.Gateway.PostAsync<List<StudentInfo>>(URLs.Live.QueryKickOutList, new { lessonId = LessonId }).ConfigureAwait(true);
            foreach (var block in blocks.Data ?? new List<StudentInfo>())
            {
                BlockList.Add(block);
            }
            // CDNAddress may end up null when this request fails. Subclasses read it to play or
            // preview the stream.
            var cdn = await App.Gateway.PostAsync<string>(URLs.Live.GetCDNAddress, new { lessonId = LessonId }).ConfigureAwait(true);
            CDNAddress = cdn.Data;
            // The three list requests are checked together, so a failure in any one of them
            // produces a single combined log line. Lists whose Data was null simply stay empty.
            if (!mutes.IsSuccess || !blocks.IsSuccess || !cdn.IsSuccess)
            {
                Log<Default>.Error($"载入直播间信息失败:{mutes.Message} {blocks.Message} {cdn.Message}");
            }
        }

        /// <summary>
        /// 离开直播间：不再接收群消息。
        /// </summary>
        protected void Leave()
        {
            // Detaching the handlers before Release stops further group events from reaching this
            // instance.
            LiveIMManager.RecvNewMsgEvent -= LiveIMManager_RecvNewMsgEvent;
            LiveIMManager.RecvCmdMsgEvent -= LiveIMManager_RecvCmdMsgEvent;
            LiveIMManager.AddMemberEvent -= LiveIMManager_AddMemberEvent;
            LiveIMManager.RemoveMemberEvent -= LiveIMManager_RemoveMemberEvent;
            LiveIMManager.Release();
        }

        /// <summary>
        /// 收到命令消息（界面线程）
        /// </summary>
        protected virtual void OnCommand(LiveMessage message, StudentInfo sender)
        {
        }

        /// <summary>
        /// The base handles only Block, which shows the block list as a modal dialog. Any other
        /// type is ignored unless a subclass handles it.
        /// </summary>
        protected virtual void Operate(OperatorType type)
        {
            if (type == OperatorType.Block)
            {
                new BlockWindow { DataContext = this, Owner = Window }.ShowDialog();
            }
        }

        /// <summary>
        /// 禁言（Mute）、解除禁言（UnMute）或屏蔽（Block）<see cref="SelectedMember"/>
        /// </summary>
        public async void MuteMember(string mode)
        {
            // The selection is captured before the await, so changing it while the request runs
            // does not redirect the action.
            MemberInfo member = SelectedMember;
            if (member is null)
            {
                Toast.Show("请先选择成员");
                return;
            }
            // Only "Block" and "Mute" are matched. Any other string, such as "UnMute", takes the
            // unmute path with mute set to false.
            if (mode == "Block")
            {
                var result = await App.Gateway.PostAsync<bool>(URLs.Live.KickOutRoom, new { lessonId = LessonId, userId = member.MemberId }).ConfigureAwait(true);
                if (!result.IsSuccess)
                {
                    Toast.Show(result.Message);
                    return;
                }
                // The kick command reaches the group only after the server has accepted the block.
                // The member then moves from Members into BlockList as a new StudentInfo.
                LiveIMManager.SendCmdMsg(CmdType.KickOut, member.MemberId);
                BlockList.Add(new StudentInfo { Id = member.MemberId, Name = member.MemberName, ImageUrl = member.ImageAddress });
                Members.Remove(member);
            }
            else
            {
                bool mute = mode == "Mute";
                var result = await App.Gateway.PostAsync<bool>(URLs.Live.MuteOne, new { lessonId = LessonId, muteId = member.MemberId, mute }).ConfigureAwait(true);
                if (!result.IsSuccess)
                {
                    Toast.Show(result.Message);
                    return;
                }
                LiveIMManager.SendCmdMsg(mute ? CmdType.MuteOne : CmdType.UnMuteOne, member.MemberId);
                // Lookup is by id because MuteList entries may be placeholders from EnterAsync.
                // Muting twice adds nothing, and unmuting removes whichever instance has that id.
                MemberInfo muted = MuteList.FirstOrDefault(x => x.MemberId == member.MemberId);
                if (mute && muted is null)
                {
                    MuteList.Add(member);
                }
                else if (!mute && muted is not null)
                {
                    MuteList.Remove(muted);
                }
            }
        }

        /// <summary>
        /// 全员禁言（Mute）或解除（UnMute）
        /// </summary>
        public void MuteMsgMember(string mode)
        {
            // Only an IM command carrying "1" for mute or "0" for unmute is sent. No gateway call
            // is made and no local list changes.
            LiveIMManager.SendCmdMsg(CmdType.MuteAll, string.Empty, mode == "Mute" ? "1" : "0");
        }

        /// <summary>
        /// 恢复被屏蔽的学生
        /// </summary>
        public async void RestoreRoom(StudentInfo student)
        {
            // On success the exact StudentInfo passed in is removed, so it must be the instance
            // held in BlockList.
            var result = await App.Gateway.PostAsync<bool>(URLs.Live.ResroreRoom, new { lessonId = LessonId, userId = student.Id }).ConfigureAwait(true);
            if (result.IsSuccess)
            {
                BlockList.Remove(student);
            }
            else
            {
                Toast.Show(result.Message);
            }
        }

        private void SendMessage()
        {
            string text = MessageText;
            // The box is cleared even when the text is blank, and blank text is not sent.
            MessageText = string.Empty;
            if (!string.IsNullOrWhiteSpace(text))
            {
                LiveIMManager.SendMessage(text, UserInfo.TeacherNickName);
                // 自己发出的消息不会再收到，直接加入聊天列表。
                Messages.Add(new MemberInfo { MemberId = DataManager.Instance.userId, MemberName = UserInfo.TeacherNickName, SendTime = DateTime.Now.ToString("HH:mm:ss"), Message = text, IsTeacher = true });
            }
        }

        private void AddMember(MemberInfo member)
        {
            // "== true" turns a null TeacherIds into false. The flag is set on the incoming object
            // even when a member with the same id already exists and this one is dropped.
            member.IsTeacher = DataManager.Instance.TeacherIds?.Contains(member.MemberId) == true;
            if (!Members.Any(x => x.MemberId == member.MemberId))
            {
                Members.Add(member);
            }
        }

        private void LiveIMManager_RecvNewMsgEvent(object sender, Tuple<LiveMessage, MemberInfo> e)
        {
            // The teacher flag is taken from the message and set on the sender entry. That entry
            // itself becomes the chat row.
            e.Item2.IsTeacher = e.Item1.IsTeacher;
            Dispatcher.BeginInvoke(new Action(() => Messages.Add(e.Item2)));
        }

        private void LiveIMManager_RecvCmdMsgEvent(object sender, Tuple<LiveMessage, StudentInfo> e)
        {
            Dispatcher.BeginInvoke(new Action(() => OnCommand(e.Item1, e.Item2)));
        }

        private void LiveIMManager_AddMemberEvent(object sender, MemberInfo e)
        {
            Dispatcher.BeginInvoke(new Action(() => AddMember(e)));
        }

        private void LiveIMManager_RemoveMemberEvent(object sender, string e)
        {
            // Removal is by id on the dispatcher, and an unknown id is ignored. MuteList is left
            // unchanged.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                MemberInfo member = Members.FirstOrDefault(x => x.MemberId == e);
                if (member is not null)
                {
                    Members.Remove(member);
                }
            }));
        }
    }
}
