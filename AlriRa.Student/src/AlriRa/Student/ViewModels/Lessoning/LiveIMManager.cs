/*
 * Connects a live lesson to a TIM group chat. It subscribes to TIManager's message and
 * group-notice events and keeps only traffic for DataManager.Instance.roomId. It decodes JSON text
 * into LiveMessage or MemberInfo and raises the results again as static events with a null sender.
 * Outgoing chat and commands take the reverse path: they are serialized to JSON and sent as a
 * group text element. Joining the group or reconnecting pulls the group's notification state and a
 * member list tagged with roles. A shared list of message IDs drops batches that arrive again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AlriRa.Live.IM;
using AlriRa.Logger;
using AlriRa.QCloud.TIM;
using AlriRa.QCloud.TIM.Friendship;
using AlriRa.QCloud.TIM.Grouping;
using AlriRa.QCloud.TIM.Messaging;
using AlriRa.Student.Models.Lessoning;
using AlriRa.Student.ViewModels.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlriRa.Student.ViewModels.Lessoning
{
    public static class LiveIMManager
    {
        /// <summary>
        /// Raised only when SendAsync throws a TIMException; other failures stay silent.
        /// </summary>
        public static event EventHandler SendMessageFailEvent;
        public static event EventHandler<LiveMessage> SystemMsgEvent;
        /// <summary>
        /// Carries plain chat, meaning messages whose Code is None, converted to a MemberInfo with
        /// sender, time and text.
        /// </summary>
        public static event EventHandler<MemberInfo> RecvNewMsgEvent;
        /// <summary>
        /// Fed both by live group messages with a non-None Code and by the first entry of the
        /// group's notification info.
        /// </summary>
        public static event EventHandler<LiveMessage> RecvCmdMsgEvent;
        public static event EventHandler<MemberInfo> AddMemberEvent;
        public static event EventHandler<string> RemoveMemberEvent;
        /// <summary>
        /// Raised only when the refreshed member list is non-null and non-empty.
        /// </summary>
        public static event EventHandler<List<MemberInfo>> ReconnectionEvent;

        public static void Create()
        {
            // The handlers are static methods, so Release can remove exactly these subscriptions.
            TIManager.GroupNotice += TIManager_GroupNotice;
            TIManager.MessageReceived += TIManager_MessageReceived;
            // A fresh list resets the duplicate-batch history for the new session.
            MessageIds = new List<ulong>();
        }

        public static void Release()
        {
            TIManager.GroupNotice -= TIManager_GroupNotice;
            TIManager.MessageReceived -= TIManager_MessageReceived;
            // Drops the duplicate-batch history together with the subscriptions.
            MessageIds = null;
        }

        /// <summary>
        /// 加群查询信息
        /// </summary>
        internal static async Task<List<MemberInfo>> JoinGroupAsync()
        {
            // Success and failure of the join run the same follow-up, so a failed join still
            // returns the member list. The result is null only if the member fetch itself fails.
            try
            {
                await TIManager.JoinGroupAsync(DataManager.Instance.roomId).ConfigureAwait(false);
                // Not awaited (async void), so its RecvCmdMsgEvent may fire before or after the
                // member list is returned.
                GetNotificationInfoAsync();
                return await GetAllProfilesInfoAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Logged and not rethrown; the follow-up below still runs.
                Log<Default>.Error($"加群查询信息失败:", e);
                GetNotificationInfoAsync();
                return await GetAllProfilesInfoAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// 获取群信息（拿项目状态）
        /// </summary>
        private static async void GetNotificationInfoAsync()
        {
            // As async void, exceptions cannot reach callers, so all of them are caught and logged
            // here.
            try
            {
                var result = await TIManager.GetGroupInfoAsync(new string[] { DataManager.Instance.roomId }).ConfigureAwait(false);
                if (result != null && result.Count > 0)
                {
                    var info = result[0].Data;
                    if (info != null && info.group_detial_info_notification != null)
                    {
                        // The group notification is read as a JSON array of LiveMessage.
                        // Deserialize yields null on malformed text, and then nothing is raised.
                        var notificationInfos = Deserialize<List<LiveMessage>>(info.group_detial_info_notification);
                        if (notificationInfos != null)
                        {
                            foreach (var item in notificationInfos)
                            {
                                // Only project_start has a side effect here: it sets IsJustEnter
                                // before the command is forwarded.
                                switch (item.Code)
                                {
                                    case OpCode.project_start:
                                        DataManager.Instance.IsJustEnter = true;
                                        break;
                                }
                                RecvCmdMsgEvent?.Invoke(null, item);
                                // This break leaves the foreach after the first element, so from
                                // an array of three messages only index 0 is applied and raised.
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log<Default>.Error("获取群通知信息失败", e);
            }
        }

        /// <summary>
        /// 批量拉取群成员信息
        /// </summary>
        private static async Task<List<MemberInfo>> GetAllProfilesInfoAsync()
        {
            try
            {
                // Two round trips: this one gets member roles and name cards, and the next gets
                // the profiles for those IDs.
                var memberInfo = await TIManager.GetGroupMemberInfosAsync(new GetGroupMemberInfosParameter(DataManager.Instance.roomId)).ConfigureAwait(false);
                var members = new List<MemberInfo>();
                if (memberInfo != null && memberInfo.MemeberInfos != null && memberInfo.MemeberInfos.Count > 0)
                {
                    // The group owner is treated as the lecturer; if several matched, the first
                    // would be used.
                    var lecture = memberInfo.MemeberInfos.Where(x => x.MemberRole == GroupMemberRole.Owner).FirstOrDefault();
                    var lecturerId = lecture?.Identifier;
                    // Name cards decide teacher roles: "normal" becomes Assistant and "admin"
                    // becomes Manager.
                    var normalTeacherIds = memberInfo.MemeberInfos.Where(x => x.NameCard == "normal").
                        Select(m => m.Identifier).ToList();
                    var adminTeacherIds = memberInfo.MemeberInfos.Where(x => x.NameCard == "admin").
                        Select(m => m.Identifier).ToList();
                    // One request asks for the profiles of every member ID at once.
                    var memberData = await TIManager.GetUserProfilesAsync(new GetUserProfilesParameter(memberInfo.MemeberInfos.Select(x => x.Identifier).ToArray())).ConfigureAwait(false);
                    if (memberData != null && memberData.Count > 0)
                    {
                        foreach (var item in memberData)
                        {
                            // Profiles without an identifier are skipped and cannot be matched to
                            // a role.
                            if (!string.IsNullOrEmpty(item.Identifier))
                            {
                                var member = new MemberInfo()
                                {
                                    Id = item.Identifier,
                                    Name = item.NickName,
                                    ImageUrl = item.FaceUrl,
                                };
                                // Precedence is lecturer, then assistant, then manager. A member
                                // on both name-card lists becomes Assistant, and unmatched members
                                // keep MemberInfo's default Role.
                                if (!string.IsNullOrEmpty(lecturerId) && item.Identifier == lecturerId)
                                {
                                    member.Role = Role.Lecture;
                                }
                                else if (normalTeacherIds != null && normalTeacherIds.Count > 0 && normalTeacherIds.Contains(item.Identifier))
                                {
                                    member.Role = Role.Assistant;
                                }
                                else if (adminTeacherIds != null && adminTeacherIds.Count > 0 && adminTeacherIds.Contains(item.Identifier))
                                {
                                    member.Role = Role.Manager;
                                }
                                members.Add(member);
                            }
                        }
                    }
                }
                // Empty when the group or the profile result is empty; null is reserved for the
                // exception path below.
                return members;
            }
            catch (Exception e)
            {
                Log<Default>.Error($"获取群成员信息失败:", e);
                return null;
            }
        }

        /// <summary>
        /// IM重连成功
        /// </summary>
        public static async void ReconnectionSucceed()
        {
            // No room has been joined yet, so there is nothing to refresh.
            if (string.IsNullOrEmpty(DataManager.Instance.roomId))
                return;
            GetNotificationInfoAsync();
            var members = await GetAllProfilesInfoAsync().ConfigureAwait(false);
            // An empty or failed fetch raises nothing, so subscribers keep the list they already
            // have.
            if (members != null && members.Count > 0)
            {
                ReconnectionEvent?.Invoke(null, members);
            }
        }

        /// <summary>
        /// 收到新消息
        /// </summary>
        private static void TIManager_MessageReceived(object sender, ReadOnlyCollection<Message> e)
        {
            if (e == null || e.Count == 0)
                return;
            // The lock makes check-and-add atomic. Only the first message's ID is used as the key,
            // so a batch whose first ID was seen is dropped whole, even if later messages in it
            // are new.
            lock (MessageIds)
            {
                if (MessageIds == null)
                {
                    MessageIds = new List<ulong>();
                }
                if (MessageIds.Contains(e[0].ID))
                    return;
                MessageIds.Add(e[0].ID);
            }
            // System messages carry group reports. Only the first report of each message is used,
            // and only if it names the current room.
            var groupSystemMessages = e.Where(x => x.ConvType == ConvType.System);
            foreach (var item in groupSystemMessages)
            {
                if (item != null && item.Elems != null)
                {
                    var reports = item.Elems.OfType<GroupReportElem>().ToList();
                    if (reports != null && reports.Count > 0)
                    {
                        if (reports[0].GroupID == DataManager.Instance.roomId)
                        {
                            var liveMessage = reports[0].UserData.Parse<LiveMessage>();
                            // Reports whose payload yields no LiveMessage, or whose Code is None,
                            // are ignored.
                            if (liveMessage != null && liveMessage.Code != OpCode.None)
                            {
                                SystemMsgEvent?.Invoke(null, liveMessage);
                            }
                        }
                    }
                }
            }
            // Group chat is limited to the current room; messages from other conversations are
            // ignored.
            var groupMessages = e.Where(c => c.ConvType == ConvType.Group && c.ConvID == DataManager.Instance.roomId);
            foreach (var item in groupMessages)
            {
                if (item != null && item.Elems != null && item.Elems.Count > 0 && item.SenderProfile != null)
                {
                    var textElems = item.Elems.OfType<TextElem>().ToList();
                    // Messages without a text element, such as pure image messages, are skipped.
                    if (textElems.Count == 0)
                        continue;
                    // Only the first text element is read; its content is the JSON that
                    // SendMsgAsync produced.
                    var content = item.Elems.OfType<TextElem>().ToList()[0].Content;
                    var sendUserId = item.SenderProfile.Identifier;
                    var sendUserName = item.SenderProfile.NickName;
                    var sendUserImageUrl = item.SenderProfile.FaceUrl;
                    // Timestamp fallback: server time first, then client time, then local now.
                    // Either way it is shown as HH:mm:ss.
                    DateTime date = DateTime.Now;
                    if (item.ServerTime != System.DateTime.MinValue)
                        date = item.ServerTime;
                    else if (item.ClientTime != System.DateTime.MinValue)
                        date = item.ClientTime;
                    var msg = Deserialize<LiveMessage>(content);
                    if (msg != null)
                    {
                        // Code None means chat from SendMessage; any other code is a command.
                        if (msg.Code == OpCode.None)
                        {
                            // For own messages the identity comes from DataManager: the own userId
                            // is used when the sender ID is empty, and the local userName when
                            // IsFromSelf.
                            var member = new MemberInfo()
                            {
                                Id = string.IsNullOrEmpty(sendUserId) == true ? DataManager.Instance.userId : sendUserId,
                                ImageUrl = sendUserImageUrl,
                                Name = item.IsFromSelf ? DataManager.Instance.userName : sendUserName,
                                SendTime = date.ToString("HH:mm:ss"),
                                Message = msg.Text
                            };
                            // Falls back to the name carried inside the payload, which SendMessage
                            // fills with the sender's userName.
                            if (string.IsNullOrEmpty(member.Name) == true)
                            {
                                member.Name = msg.Name;
                            }
                            RecvNewMsgEvent?.Invoke(null, member);
                        }
                        else
                        {
                            RecvCmdMsgEvent?.Invoke(null, msg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 收到群通知
        /// </summary>
        private static void TIManager_GroupNotice(object sender, GroupNotice e)
        {
            // Notices for other groups, or null notices, are ignored.
            if (e == null || e.GroupID != DataManager.Instance.roomId)
                return;
            if (e.TipType == GroupNoticeType.MemberJoined)
            {
                // Joined members get no Role here, unlike those built in GetAllProfilesInfoAsync.
                var info = new MemberInfo	()
                {
                    Id = e.OpGroupMemberInfo.Identifier,
                    Name = e.OpUserInfo?.NickName,
                    ImageUrl = e.OpUserInfo?.FaceUrl
                };
                AddMemberEvent?.Invoke(null, info);
            }
            else if (e.TipType == GroupNoticeType.MemberQuit)
            {
                // A quit notice passes only the identifier so subscribers can remove the member by
                // ID.
                var id = e.OpGroupMemberInfo.Identifier;
                RemoveMemberEvent?.Invoke(null, id);
            }
        }

        /// <summary>
        /// 发送自定义信息
        /// </summary>
        public static void SendMessage(string text)
        {
            // Chat goes out with Role.Normal and the user's name embedded, which receivers use as
            // a fallback name.
            SendMsgAsync(new LiveMessage(Role.Normal, DataManager.Instance.userName, text));
        }

        public static void SendCommand(OpCode code, string text = null, params string[] useIDs)
        {
            // Commands carry the code, optional text and any target user IDs in one LiveMessage.
            SendMsgAsync(new LiveMessage(code, text, useIDs));
        }

        /// <summary>
        /// 登录IM
        /// </summary>
        public static async Task<bool> LoginIM()
        {
            try
            {
                // Only TIMException is caught; any other exception propagates to the awaiting
                // caller. SDKAppId is cast to ulong for the SDK.
                var result = await TIManager.LoginAsync((ulong)DataManager.Instance.SDKAppId, DataManager.Instance.userId, DataManager.Instance.UserSig).ConfigureAwait(false);
                if (result)
                {
                    // The shared login flag is set only on success; nothing in this class clears
                    // it.
                    MessageViewModel.IsIMLogined = true;
                }
                return result;
            }
            catch (TIMException e)
            {
                Log<Default>.Error($"登录IM失败:", e);
                return false;
            }
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        private static async void SendMsgAsync(LiveMessage liveMessage)
        {
            // async void: callers learn of a failure only through SendMessageFailEvent.
            try
            {
                var msgContent = JsonConvert.SerializeObject(liveMessage);
                // The whole LiveMessage travels as JSON inside a single text element, matching how
                // TIManager_MessageReceived reads the first TextElem.
                await TIManager.SendAsync(DataManager.Instance.roomId, ConvType.Group, new TextElem(msgContent)).ConfigureAwait(false);
            }
            catch (TIMException ex)
            {
                Log<Default>.Error($"发送消息失败:Code==>{ex.Code}, GroupId==>{DataManager.Instance.roomId},Message==>{ex.Message}");
                SendMessageFailEvent?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Any parse error yields default(T), which is null for reference types, so callers check
        /// for null instead of catching.
        /// </summary>
        public static T Deserialize<T>(string message)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(message);
            }
            catch
            {
                return default;
            }
        }

        /// <summary>
        /// Also set when the type is first used, so the message handler has a list even before
        /// Create runs.
        /// </summary>
        private static List<ulong> MessageIds = new List<ulong>();
    }
}
