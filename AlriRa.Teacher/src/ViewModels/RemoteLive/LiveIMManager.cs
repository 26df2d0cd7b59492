/*
 * Manages the group chat of one live room, the group whose id is DataManager.Instance.roomId, as a
 * set of static members and events. Create subscribes to TIManager's group-notice and message
 * events and may also create the group; Release removes both subscriptions. The handlers turn
 * incoming traffic into typed events for the UI. Outgoing chat and commands are a LiveMessage
 * serialized to JSON and sent as one text element, and incoming text is parsed back with
 * Deserialize and routed by Type (1 chat, 2 command). Most async methods are async void, so
 * callers cannot await them and their failures reach only the log.
 */
using AlriRa.Logger;
using AlriRa.QCloud.TIM;
using AlriRa.QCloud.TIM.Friendship;
using AlriRa.QCloud.TIM.Grouping;
using AlriRa.QCloud.TIM.Messaging;
using AlriRa.Teacher.Models;
using AlriRa.Teacher.Models.Messages;
using AlriRa.Teacher.Models.RemoteLive;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace AlriRa.Teacher.ViewModels.RemoteLive
{
    /// <summary>
    /// 在线直播的聊天管理器
    /// </summary>
    public static class LiveIMManager
    {
        /// <summary>
        /// 系统消息事件
        /// </summary>
        public static event EventHandler<LiveMessage> SystemMsgEvent;
        /// <summary>
        /// 普通消息事件
        /// </summary>
        public static event EventHandler<Tuple<LiveMessage, MemberInfo>> RecvNewMsgEvent;
        /// <summary>
        /// 接收命令事件
        /// </summary>
        public static event EventHandler<Tuple<LiveMessage, StudentInfo>> RecvCmdMsgEvent;
        /// <summary>
        /// 群成员添加事件
        /// </summary>
        public static event EventHandler<MemberInfo> AddMemberEvent;
        /// <summary>
        /// 群成员移除事件
        /// </summary>
        public static event EventHandler<string> RemoveMemberEvent;

        /// <summary>
        /// 创建群组
        /// </summary>
        /// <param name="isJoin">是否加入的群</param>
        public static void Create(bool isJoin = false)
        {
            // Each Create call adds the handlers again, so calling it twice without Release makes
            // every incoming message raise each event twice.
            TIManager.GroupNotice += TIManager_GroupNotice;
            TIManager.MessageReceived += TIManager_MessageReceived;

            // With isJoin true, only the event hooks are set up; this method does not join the
            // group.
            if (!isJoin)
            {
                // 创建群组
                CreateGroupAsync();
            }
        }
        /// <summary>
        /// 创建群组
        /// </summary>
        private async static void CreateGroupAsync()
        {
            try
            {
                // Create does not wait for this call, so it returns before the group exists.
                await TIManager.CreateGroupAsync(new CreateGroupParameter(DataManager.Instance.roomId, "示例课堂", GroupType.Public, GroupAddOption.Any)).ConfigureAwait(false);
            }
            catch (TIMException exp)
            {
                // Only error code 10021 leads to joining the group with the same id; any other
                // code is just logged. The error log below also runs for 10021, even when the join
                // succeeds.
                if (exp.Code == 10021)
                {
                    try
                    {
                        await TIManager.JoinGroupAsync(DataManager.Instance.roomId, null).ConfigureAwait(false);
                    }
                    catch (Exception joinExp)
                    {
                        Log<Default>.Error("加群失败", joinExp);
                    }
                }
                Log<Default>.Error("创建群组失败:", exp);
            }
        }
        /// <summary>
        /// 加入我的群组
        /// </summary>
        public async static void JoinMyGroupAsync()
        {
            try
            {
                await TIManager.JoinGroupAsync(DataManager.Instance.roomId, null).ConfigureAwait(false);
            }
            catch (Exception exp)
            {
                Log<Default>.Error("加群失败", exp);
            }
        }
        /// <summary>
        /// 加入群组
        /// </summary>
        internal async static Task<List<MemberInfo>> JoinGroupAsync()
        {
            try
            {
                await TIManager.JoinGroupAsync(DataManager.Instance.roomId, null).ConfigureAwait(false);
                // GetNotificationInfoAsync is not awaited, so it runs alongside the member load
                // and may raise RecvCmdMsgEvent before or after this method returns.
                GetNotificationInfoAsync();
                return await GetAllProfilesInfoAsync().ConfigureAwait(false);
            }
            catch (Exception exp)
            {
                // A failed join is logged and not rethrown. The notification check and member load
                // still run, so the caller gets a member list, or null, either way.
                Log<Default>.Error("加群查询信息失败:", exp);

                GetNotificationInfoAsync();
                return await GetAllProfilesInfoAsync().ConfigureAwait(false);
            }
        }
        /// <summary>
        /// 设置本人的角色（admin--管理员,normal--普通角色）
        /// </summary>
        /// <param name="role"></param>
        public async static void ModifyGroupNameCardAsync(string role)
        {
            try
            {
                // Only the name card is changed, as ModifyGroupMemberInfoFlag.NameCard selects.
                // GetAllProfilesInfoAsync counts members whose card is "admin" or "normal" as
                // teachers, so this value is what marks the current user as a teacher.
                await TIManager.ModifyGroupMemberInfoAsync(new ModifyGroupMemberInfoParameter(DataManager.Instance.roomId, DataManager.Instance.userId, ModifyGroupMemberInfoFlag.NameCard) { NameCard = role }).ConfigureAwait(false);
            }
            catch (Exception exp)
            {
                Log<Default>.Error("修改群名片失败", exp);
            }
        }
        /// <summary>
        /// IM登录后获取群公告信息查询当前状态
        /// </summary>
        internal async static void GetNotificationInfoAsync()
        {
            try
            {
                // Only one group id is queried, so only the first result is inspected.
                ReadOnlyCollection<GetGroupsInfoResult> getGroupInfo = await TIManager.GetGroupInfoAsync(new string[] { DataManager.Instance.roomId }).ConfigureAwait(false);
                if (getGroupInfo != null && getGroupInfo.Count > 0)
                {
                    //获取群公告信息
                    string groupNotif = getGroupInfo[0].Data?.group_detial_info_notification;
                    if (groupNotif != null)
                    {
                        // The notification text must be a JSON array of LiveMessage. Text that
                        // does not parse becomes null through Deserialize and is ignored.
                        var notifJson = Deserialize<List<LiveMessage>>(groupNotif);
                        if (notifJson != null)
                        {
                            foreach (var n in notifJson)
                            {
                                // The first LiveStart entry is raised as a command with no sender,
                                // and the scan stops there, so later entries are not raised. If no
                                // entry has LiveStart, nothing is raised.
                                if (n.Code == CmdType.LiveStart)//开启直播
                                {
                                    // Because of ConfigureAwait(false) above, this event can be
                                    // raised on a thread-pool thread, so handlers that touch the
                                    // UI have to marshal to the dispatcher.
                                    RecvCmdMsgEvent?.Invoke(null, new Tuple<LiveMessage, StudentInfo>(n, null));
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Log<Default>.Error("获取群公告信息失败:", exp);
            }
        }
        /// <summary>
        /// 获取群成员信息
        /// </summary>
        /// <returns></returns>
        public async static Task<List<MemberInfo>> GetAllProfilesInfoAsync()
        {
            // Returns an empty list when the group has no members or no profiles come back, and
            // null only when a call throws, so callers have to handle both.
            List<MemberInfo> memberInfos = new List<MemberInfo>();
            try
            {
                var groupMembers = await TIManager.GetGroupMemberInfosAsync(new GetGroupMemberInfosParameter(DataManager.Instance.roomId)).ConfigureAwait(false);
                if (groupMembers != null && groupMembers.MemeberInfos != null && groupMembers.MemeberInfos.Count > 0)
                {
                    //找出群主加入全局静态变量
                    var teacherInfo = groupMembers.MemeberInfos.Where(x => x.MemberRole == GroupMemberRole.Owner).FirstOrDefault();
                    // The owner's id becomes MainTeacherId; if no member has the Owner role, it is
                    // set to null.
                    DataManager.Instance.MainTeacherId = teacherInfo?.Identifier;

                    // For example, members with name cards "admin", "normal" and "" give
                    // TeacherIds holding the first two identifiers. The owner is included only if
                    // its name card is one of those two values.
                    var teacherInfos = groupMembers.MemeberInfos.Where(x => x.NameCard == "admin" || x.NameCard == "normal")//是老师
                        .Select(m => m.Identifier)?.ToList();
                    DataManager.Instance.TeacherIds = teacherInfos;

                    var memeberIds = groupMembers.MemeberInfos.Select(x => x.Identifier)?.ToArray();//成员ID
                    // Profiles for all member ids are fetched in one call. The result list is
                    // built from the returned profiles, in their order, so a member whose profile
                    // is not returned is left out.
                    var memberTask = await TIManager.GetUserProfilesAsync(new GetUserProfilesParameter(memeberIds)).ConfigureAwait(false);
                    if (memberTask != null && memberTask.Count > 0)
                    {
                        foreach (var userProfile in memberTask)//用户Profile信息
                        {
                            // Only id, nickname and face URL are filled in; IsTeacher and the
                            // message fields are not set here.
                            var memeberInfo = new MemberInfo()
                            {
                                MemberId = userProfile.Identifier,
                                MemberName = userProfile.NickName,
                                ImageAddress = userProfile.FaceUrl
                            };
                            memberInfos.Add(memeberInfo);
                        }
                    }

                }
            }
            catch (Exception exp)
            {
                Log<Default>.Error("获取群成员信息失败:", exp);
                return null;
            }

            return memberInfos;
        }

        /// <summary>
        /// 消息接收
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void TIManager_MessageReceived(object sender, ReadOnlyCollection<Message> e)
        {
            if (e is null)
            {
                return;
            }

            // System messages carry group reports. Only the first GroupReportElem is checked; it
            // must belong to this room, and its UserData must parse to a LiveMessage of Type 2 to
            // be raised as SystemMsgEvent.
            foreach (var item in e.Where(x => x.ConvType == ConvType.System))
            {
                if (item != null && item.Elems != null)
                {
                    var reportList = item.Elems.OfType<GroupReportElem>().ToList();
                    if (reportList != null && reportList.Count > 0 && reportList[0].GroupID == DataManager.Instance.roomId)
                    {
                        var systemMsg = Deserialize<LiveMessage>(reportList[0].UserData);
                        if (systemMsg != null && systemMsg.Type == 2)
                        {
                            SystemMsgEvent?.Invoke(null, systemMsg);
                        }
                    }
                }
            }

            // Group messages from other rooms are dropped. Messages without a SenderProfile or
            // without a text element are skipped, and only the first text element is parsed.
            foreach (var item in e.Where(c => c.ConvType == ConvType.Group && c.ConvID == DataManager.Instance.roomId))
            {
                if (item != null && item.Elems != null && item.Elems.Count != 0)
                {
                    if (item.SenderProfile != null)
                    {
                        var textElem = item.Elems.OfType<TextElem>().ToList();
                        if (textElem.Count == 0)
                        {
                            continue;
                        }
                        var msg = textElem[0].Content;

                        string senderId = item.SenderProfile.Identifier;
                        string senderName = item.SenderProfile.NickName;
                        string senderImageUrl = item.SenderProfile.FaceUrl;
                        // The time used is the server time if it is set, else the client time,
                        // else the local time now. It is formatted as HH:mm:ss (for example
                        // 14:05:09), which drops the date.
                        DateTime sendTime = DateTime.Now;
                        if (item.ServerTime != DateTime.MinValue)
                        {
                            sendTime = item.ServerTime;
                        }
                        else if (item.ClientTime != DateTime.MinValue)
                        {
                            sendTime = item.ClientTime;
                        }
                        // Text that is not valid LiveMessage JSON gives null and is ignored, and
                        // so is any Type other than 1 or 2.
                        var messageIM = Deserialize<LiveMessage>(msg);

                        if (messageIM != null)
                        {
                            if (messageIM.Type == 1)//普通消息
                            {
                                var student = new MemberInfo()
                                {
                                    MemberId = string.IsNullOrEmpty(senderId) ? DataManager.Instance.userId : senderId,
                                    ImageAddress = senderImageUrl,
                                    MemberName = string.IsNullOrEmpty(senderName) && string.IsNullOrEmpty(senderId) ? "自己" : senderName,
                                    SendTime = sendTime.ToString("HH:mm:ss"),
                                    Message = messageIM.Text
                                };
                                RecvNewMsgEvent?.Invoke(null, new Tuple<LiveMessage, MemberInfo>(messageIM, student));
                            }
                            else if (messageIM.Type == 2)//命令消息
                            {
                                // Command senders carry the raw profile fields, without the
                                // empty-id fallback used for chat.
                                var userInfo = new StudentInfo()
                                {
                                    Id = senderId,
                                    Name = senderName,
                                    ImageUrl = senderImageUrl
                                };
                                RecvCmdMsgEvent?.Invoke(null, new Tuple<LiveMessage, StudentInfo>(messageIM, userInfo));
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 群通知事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void TIManager_GroupNotice(object sender, GroupNotice e)
        {
            // Notices for any group other than roomId are ignored.
            if (e is null || e is null || e.GroupID != DataManager.Instance.roomId)
            {
                return;
            }

            if (e.TipType == GroupNoticeType.JoinGroup)//成员加入
            {
                // The id comes from OpGroupMemberInfo. The name and image come from OpUserInfo and
                // stay null when it is absent.
                var user = new MemberInfo()
                {
                    MemberId = e.OpGroupMemberInfo.Identifier,
                    MemberName = e.OpUserInfo?.NickName,
                    ImageAddress = e.OpUserInfo?.FaceUrl,
                };
                AddMemberEvent?.Invoke(null, user);
            }
            else if (e.TipType == GroupNoticeType.Quit)//成员退出
            {
                // Only the leaving member's id is passed, so subscribers match it against their
                // own lists.
                string id = e.OpGroupMemberInfo.Identifier;
                RemoveMemberEvent?.Invoke(null, id);
            }
        }
        /// <summary>
        /// 释放
        /// </summary>
        public static void Release()
        {
            // After this, incoming traffic no longer raises this class's events, but the send
            // methods still work.
            TIManager.GroupNotice -= TIManager_GroupNotice;
            TIManager.MessageReceived -= TIManager_MessageReceived;
        }
        /// <summary>
        /// 发送交流消息
        /// </summary>
        /// <param name="msgText">消息文本</param>
        /// <param name="senderName">发送者名称</param>
        public static void SendMessage(string msgText, string senderName)
        {
            // IsTeacher is always true for chat sent from here, and Code and UserID keep their
            // defaults.
            var liveMessage = new LiveMessage()
            {
                Type = 1,
                IsTeacher = true,
                Name = senderName,
                Text = msgText
            };
            SendMsgAsync(liveMessage);
        }
        /// <summary>
        /// 发送信令消息
        /// </summary>
        /// <param name="code">操作码</param>
        /// <param name="useId">学生Id，当操作码为2时，此值为指定学生Id；操作码为12时，此值为班级Id</param>
        public static void SendCmdMsg(int code, string useId = "", string text = "")
        {
            // Commands leave Name and IsTeacher unset. Chat and commands share the same group
            // channel, and receivers tell them apart only by Type.
            var liveMessage = new LiveMessage()
            {
                Type = 2,
                Code = code,
                UserID = useId,
                Text = text,
            };
            SendMsgAsync(liveMessage);
        }
        private async static void SendMsgAsync(LiveMessage liveMessage)
        {
            try
            {
                // The whole LiveMessage goes out as JSON in one TextElem, which is the shape
                // TIManager_MessageReceived reads back from the first text element. A failed send
                // is only logged, so the caller never learns it was lost.
                await TIManager.SendAsync(DataManager.Instance.roomId, ConvType.Group, new TextElem(Newtonsoft.Json.JsonConvert.SerializeObject(liveMessage))).ConfigureAwait(false);
            }
            catch (Exception exp)
            {
                Log<Default>.Error("发送消息失败:", exp);
            }
        }
        /// <summary>
        /// 解析对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="message"></param>
        /// <returns></returns>
        public static T Deserialize<T>(string message)
        {
            // Any parse failure, including null or malformed input, returns default(T), which is
            // null for a class type. Callers check for null instead of catching exceptions.
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(message);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

    }
}
