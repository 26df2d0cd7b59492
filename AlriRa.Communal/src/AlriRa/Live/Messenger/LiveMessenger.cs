/*
 * Keeps one live group session over TIManager. EnterAsync stores the group and member query,
 * subscribes to TIManager events, loads members, joins the group when the role needs it, reads the
 * group notification and then resolves Self. LeaveAsync unsubscribes, optionally quits the group
 * and clears everything. Incoming group text and system reports are parsed as LiveMessage JSON.
 * Text messages go into the bound Messages list and MessageReceived; other codes go to
 * CommandReceived after Policy or a member's Role is updated. Self stays null until entry
 * finishes, so sending before then returns false.
 */
using AlriRa.Live.Messenger.Grouping;
using AlriRa.Live.Messenger.Messaging;
using AlriRa.Logger;
using AlriRa.QCloud.TIM;
using AlriRa.QCloud.TIM.Friendship;
using AlriRa.QCloud.TIM.Grouping;
using AlriRa.QCloud.TIM.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;

namespace AlriRa.Live.Messenger
{
    public static class LiveMessenger
    {
        /// <summary>
        /// Guards GroupID, QueryMembers and the TIManager subscriptions during entry, and the whole
        /// teardown in LeaveAsync, which takes the members and messages locks inside it.
        /// </summary>
        private static readonly object sync = new object();
        private static readonly ObservableCollection<LiveMember> members = new ObservableCollection<LiveMember>();
        private static readonly ObservableCollection<LiveMessage> messages = new ObservableCollection<LiveMessage>();

        public static string GroupID { get; private set; }
        public static LiveMember Self { get; private set; }
        public static Policy Policy { get; private set; }
        public static Func<Task<IEnumerable<ILiveMember>>> QueryMembers { get; private set; }
        /// <summary>
        /// Read-only views for bindings; every write goes through the private members and messages
        /// fields.
        /// </summary>
        public static ReadOnlyItemObservableCollection<LiveMember> Members { get; } = new ReadOnlyItemObservableCollection<LiveMember>(members);
        public static ReadOnlyObservableCollection<LiveMessage> Messages { get; } = new ReadOnlyObservableCollection<LiveMessage>(messages);

        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;
        public static event EventHandler Leave;
        public static event Received<LiveMessage> CommandReceived;
        public static event Received<LiveMessage> MessageReceived;

        static LiveMessenger()
        {
            // The private collections are the lock objects given to WPF, so bindings reading these
            // views take the same locks that lock (members) and lock (messages) take, and other
            // threads can change the collections.
            BindingOperations.EnableCollectionSynchronization(Members, members);
            BindingOperations.EnableCollectionSynchronization(Messages, messages);
        }

        /// <summary>
        /// Returns 0 on success. It returns a TIMException code when joining fails with a code
        /// other than 10013, and int.MinValue when JoinGroupAsync reports false or throws anything
        /// else. QueryMembers must be stored before InvalidateMembersAsync calls it, and Self is
        /// resolved last by RefreshMembersActiveAsync.
        /// </summary>
        public static async Task<int> EnterAsync(Role role, string groupID, string userID, Func<Task<IEnumerable<ILiveMember>>> queryMembers)
        {
            lock (sync)
            {
                GroupID = groupID;
                QueryMembers = queryMembers;
                TIManager.Heartbeat(true);
                TIManager.Kicked += TIManager_Kicked;
                TIManager.GroupTips += TIManager_GroupTips;
                TIManager.MessageReceived += TIManager_MessageReceived;
            }

            await InvalidateMembersAsync();

            // Only roles other than Role.老师 and Role.主持人 join the group here; those two go
            // straight to reading the notification.
            if (role != Role.老师 && role != Role.主持人)
            {
                try
                {
                    if (!await JoinGroupAsync(GroupID))
                        return int.MinValue;
                }
                catch (TIMException e)
                {
                    Log<Default>.Error("加入群组时产生异常：", e);
                    // A TIMException with code 10013 does not end entry, which continues to the
                    // notification and member steps.
                    if (e.Code != 10013)
                        return e.Code;
                }
                catch (Exception e)
                {
                    Log<Default>.Error("加入群组时产生异常：", e);
                    return int.MinValue;
                }
            }

            // With no group ID passed, the notification is also raised locally as an OpCode.管控
            // command, which sets Policy and fires CommandReceived.
            await GetGroupNotificationAsync();
            await RefreshMembersActiveAsync(userID);

            return 0;
        }

        /// <summary>
        /// Returns true when quitGroup is false, otherwise the result of QuitGroupAsync, and false
        /// after any exception.
        /// </summary>
        public static async Task<bool> LeaveAsync(bool quitGroup)
        {
            try
            {
                TIManager.Heartbeat(false);
                TIManager.Kicked -= TIManager_Kicked;
                TIManager.GroupTips -= TIManager_GroupTips;
                TIManager.MessageReceived -= TIManager_MessageReceived;

                return quitGroup ? await TIManager.QuitGroupAsync(GroupID) : true;
            }
            catch(Exception e)
            {
                Log<Default>.Error("退出群组时产生异常：", e);
                return false;
            }
            finally
            {
                // Runs whether or not quitting succeeded, so members, messages, Self, GroupID and
                // QueryMembers are cleared and Leave is raised even after an exception.
                lock (sync)
                {
                    lock (members)
                        members.Clear();
                    lock (messages)
                        messages.Clear();

                    Self = null;
                    GroupID = null;
                    QueryMembers = null;
                    Leave?.Invoke(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Returns false while Self is null, which is before EnterAsync has resolved it or after
        /// LeaveAsync.
        /// </summary>
        public static async Task<bool> SendMessageAsync(string text)
        {
            if (Self == null)
                return false;

            LiveMessage message = new LiveMessage(Self.Role, Self.Name, text);

            // The message goes into the local list with local time before the server replies, so
            // it shows at once; the return value reports whether the sent message's status is
            // Sent.
            lock (messages)
            {
                message.Sender = Self;
                message.ServerTime = DateTime.Now;
                messages.Add(message);
            }

            Message msg = await SendAsync(message, Priority.Normal);
            if (msg == null)
                return false;

            // The server's sender profile replaces the local avatar only when it carries a
            // non-empty face URL.
            string faceUrl = msg.SenderProfile?.FaceUrl;
            if (faceUrl != null && faceUrl.Length > 0)
                Self.Avatar = faceUrl;

            return msg.Status == Status.Sent;
        }

        /// <summary>
        /// Sends at high priority; a string obj is sent as it is and any other object as its
        /// Stringify text. Unlike SendMessageAsync, nothing is added to Messages.
        /// </summary>
        public static async Task<bool> SendCommandAsync(OpCode code, object obj = null, params string[] userIDs)
        {
            if (Self == null)
                return false;

            Message message = await SendAsync(new LiveMessage(Self.Role, code, Self.Name, obj as string ?? obj.Stringify(), userIDs), Priority.High);
            return message != null && message.Status == Status.Sent;
        }

        /// <summary>
        /// Reads the notification of the given group, or of the current group when groupID is null,
        /// parses it as a Notification and stores its Policy. Returns null if any layer of the
        /// reply is missing, the text is empty, parsing yields null or the call throws.
        /// </summary>
        public static async Task<Notification> GetGroupNotificationAsync(string groupID = null)
        {
            try
            {
                var results = await TIManager.GetGroupInfoAsync(new string[] { groupID ?? GroupID });
                if (results != null)
                {
                    GetGroupsInfoResult result = results.FirstOrDefault();
                    if (result != null)
                    {
                        GroupDetailInfo info = result.Data;
                        if (info != null)
                        {
                            string notification = info.Notification;
                            if (notification != null && notification.Length > 0)
                            {
                                // Only the current group's notification is raised as a command;
                                // querying another group just returns the parsed value.
                                if (groupID == null)
                                    OnCommandReceived(new LiveMessage(OpCode.管控, notification));

                                Notification notify = notification.Parse<Notification>();
                                if (notify != null)
                                {
                                    // Policy is updated here even when groupID names another
                                    // group.
                                    Policy = notify.Policy;
                                    OnStaticPropertyChanged(nameof(Policy));
                                    return notify;
                                }
                            }
                        }
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                Log<Default>.Error("获取群公告信息失败：", e);
                return null;
            }
        }

        /// <summary>
        /// Writes the notification to the server and mirrors its Policy locally only if that
        /// succeeds; a null notification sets Policy.无.
        /// </summary>
        public static async Task<bool> SetGroupNotificationAsync(Notification notification, string groupID = null)
        {
            try
            {
                if (await TIManager.ModifyGroupInfoAsync(new ModifyGroupInfoParameter(groupID ?? GroupID, ModifyGroupInfoFlag.Notification) { Notification = notification }))
                {
                    Policy = notification == null ? Policy.无 : notification.Policy;
                    OnStaticPropertyChanged(nameof(Policy));

                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                Log<Default>.Error("修改群公告时产生异常：", e);
                return false;
            }
        }

        public static LiveMember GetMember(string identifier)
        {
            lock (members)
                return members.FirstOrDefault(member => member.ID == identifier);
        }

        /// <summary>
        /// Each getter copies its matches into a new list under the lock, so callers can iterate
        /// the result while the collection keeps changing.
        /// </summary>
        public static ReadOnlyCollection<LiveMember> GetActiveMembers(Role role)
        {
            lock (members)
                return members.Where(member => member.IsActive && member.Role == role).ToList().AsReadOnly();
        }

        public static ReadOnlyCollection<LiveMember> GetSelectedMembers()
        {
            lock (members)
                return members.Where(member => member.IsSelected).ToList().AsReadOnly();
        }

        /// <summary>
        /// Merges the current enrolment into members without clearing it. Known IDs get name,
        /// avatar and role updated but keep IsActive, and new IDs are appended. A new member is
        /// active only when its ID equals inviting: with inviting "u7", u7 is added active and
        /// other newcomers inactive. Members missing from the query stay in the list.
        /// </summary>
        public static async Task RefreshMembersAsync(string inviting = null)
        {
            IEnumerable<ILiveMember> enrolleds = await QueryMembers();
            if (enrolleds != null)
            {
                lock (members)
                {
                    foreach (ILiveMember enrolled in enrolleds)
                    {
                        LiveMember member = members.FirstOrDefault(member => member.ID == enrolled.ID);
                        if (member != null)
                        {
                            member.Name = enrolled.Name;
                            member.Avatar = enrolled.Avatar;
                            member.Role = enrolled.Role;
                        }
                        else
                        {
                            member = new LiveMember(enrolled);
                            members.Add(member);

                            member.IsActive = enrolled.ID == inviting;
                        }
                    }
                }
            }
        }

        private static void TIManager_Kicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles join and quit tips for the current group only; other tip types are ignored.
        /// </summary>
        private static async void TIManager_GroupTips(object sender, GroupTipsElem e)
        {
            if (e?.GroupID == GroupID)
            {
                string identifier = e.OpGroupMemberInfo.Identifier;
                switch (e.TipType)
                {
                    case GroupTipType.Join:
                        {
                            UserProfile profile = e.OpUserProfile;
                            if (profile != null)
                            {
                                // A known member who joins is marked active and given the
                                // profile's face URL; an unknown one triggers a refresh that adds
                                // them already active through the inviting argument.
                                LiveMember member = GetMember(identifier);
                                if (member != null)
                                {
                                    member.IsActive = true;
                                    member.Avatar = profile.FaceUrl;
                                }
                                else
                                    await RefreshMembersAsync(identifier);
                            }
                        }
                        break;
                    case GroupTipType.Quit:
                        {
                            LiveMember member = GetMember(identifier);
                            if (member != null)
                                member.IsActive = false;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// System messages carry a GroupReportElem whose UserData is raised with no sender or time.
        /// Group messages for the current group carry a TextElem, which is raised only when the
        /// sender is a known member. Only the first matching element of each message is used.
        /// </summary>
        private static void TIManager_MessageReceived(object sender, ReadOnlyCollection<Message> e)
        {
            foreach (Message message in e)
            {
                if (message != null)
                {
                    ReadOnlyCollection<Elem> elems = message.Elems;
                    if (elems != null && elems.Count > 0)
                    {
                        if (message.ConvType == ConvType.System)
                        {
                            GroupReportElem elem = elems.OfType<GroupReportElem>().FirstOrDefault();
                            if (elem != null && elem.GroupID == GroupID)
                                RaiseEvent(elem.UserData);
                        }
                        else if (message.ConvType == ConvType.Group && message.ConvID == GroupID)
                        {
                            TextElem elem = elems.OfType<TextElem>().FirstOrDefault();
                            if (elem != null)
                            {
                                LiveMember member = GetMember(message);
                                if (member != null)
                                    RaiseEvent(elem.Content, member, message.ServerTime);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the whole member list with new LiveMember objects from QueryMembers; a null
        /// result leaves the list as it was. Activity is set afterwards by
        /// RefreshMembersActiveAsync.
        /// </summary>
        private static async Task InvalidateMembersAsync()
        {
            IEnumerable<ILiveMember> enrolleds = await QueryMembers();
            if (enrolleds != null)
            {
                lock (members)
                {
                    members.Clear();

                    foreach (ILiveMember enrolled in enrolleds)
                        members.Add(new LiveMember(enrolled));
                }
            }
        }

        /// <summary>
        /// Marks each group member found in members as active, then sets Self to the member whose
        /// ID is identifier. If the reply is null or lists no members, Self is left unchanged;
        /// after an exception Self is still taken from the local list.
        /// </summary>
        private static async Task RefreshMembersActiveAsync(string identifier)
        {
            try
            {
                var results = await TIManager.GetGroupMemberInfosAsync(new GetGroupMemberInfosParameter(GroupID));
                if (results != null)
                {
                    var memeberInfos = results.MemeberInfos;
                    if (memeberInfos != null && memeberInfos.Count > 0)
                    {
                        foreach (GroupMemberInfo memeberInfo in memeberInfos)
                        {
                            LiveMember member = GetMember(memeberInfo.Identifier);
                            if (member != null)
                                member.IsActive = true;
                        }

                        LiveMember self = GetMember(identifier);
                        if (self != null)
                            Self = self;
                    }
                }
            }
            catch (Exception e)
            {
                Log<Default>.Error("获取群成员信息时产生异常：", e);

                LiveMember self = GetMember(identifier);
                if (self != null)
                    Self = self;
            }
        }

        /// <summary>
        /// Looks up the sender by ID and, when the message has a non-empty face URL, updates that
        /// member's avatar.
        /// </summary>
        private static LiveMember GetMember(Message message)
        {
            LiveMember member = GetMember(message.Sender);
            if (member != null)
            {
                string faceUrl = message.SenderProfile?.FaceUrl;
                if (faceUrl != null && faceUrl.Length > 0)
                    member.Avatar = faceUrl;

                return member;
            }

            return null;
        }

        /// <summary>
        /// Joined groups are matched case-insensitively, and joining is requested only when the
        /// group is not already among them.
        /// </summary>
        private static async Task<bool> JoinGroupAsync(string groupID)
        {
            IEnumerable<GroupBaseInfo> groups = await TIManager.GetJoinedGroupsAsync();
            foreach (GroupBaseInfo group in groups)
                if (string.Equals(group.ID, groupID, StringComparison.OrdinalIgnoreCase))
                    return true;

            return await TIManager.JoinGroupAsync(groupID, null);
        }

        /// <summary>
        /// Sends the LiveMessage as a single TextElem in the current group. Only a TIMException is
        /// caught and turned into null; other exceptions reach the caller.
        /// </summary>
        private static async Task<Message> SendAsync(LiveMessage message, Priority priority)
        {
            try
            {
                return await TIManager.SendAsync(GroupID, ConvType.Group, priority, new Elem[] { new TextElem(message) });
            }
            catch (TIMException e)
            {
                Log<Default>.Error($"发送消息“{message.Stringify()}”时产生异常：", e);
                return null;
            }
        }

        /// <summary>
        /// Parses the JSON into a LiveMessage and attaches sender and server time, using default
        /// when no time is given. OpCode.文本消息 goes to the message list and every other code to
        /// command handling. A null parse result is dropped.
        /// </summary>
        private static void RaiseEvent(string json, LiveMember sender = null, DateTime? serverTime = null)
        {
            LiveMessage message = json.Parse<LiveMessage>();
            if (message != null)
            {
                message.Sender = sender;
                message.ServerTime = serverTime ?? default;
                if (message.Code == OpCode.文本消息)
                    OnMessageReceived(message);
                else
                    OnCommandReceived(message);
            }
        }

        /// <summary>
        /// Applies side effects before notifying listeners. OpCode.管控 parses Text as a Notification
        /// and updates Policy, and OpCode.身份 copies the message's Role onto the sending member if
        /// there is one. CommandReceived is then raised for every code, with a null sender for
        /// system reports and locally raised notifications.
        /// </summary>
        private static void OnCommandReceived(LiveMessage message)
        {
            switch (message.Code)
            {
                case OpCode.管控:
                    {
                        Notification notification = message.Parse<Notification>();
                        if (notification != null)
                        {
                            Policy = notification.Policy;
                            OnStaticPropertyChanged(nameof(Policy));
                        }
                    }
                    break;
                case OpCode.身份:
                    message.Sender?.Role = message.Role;
                    break;
            }

            CommandReceived?.Invoke(message.Sender, message);
        }

        private static void OnMessageReceived(LiveMessage message)
        {
            // The event is raised after the lock is released, so handlers do not run while holding
            // messages.
            lock (messages)
                messages.Add(message);

            MessageReceived?.Invoke(message.Sender, message);
        }

        /// <summary>
        /// Static properties have no instance to raise PropertyChanged on, so this static event
        /// carries the change with a null sender.
        /// </summary>
        private static void OnStaticPropertyChanged(string propertyName)
        {
            StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Like EventHandler, but the sender is a LiveMember, possibly null, instead of an object.
        /// </summary>
        public delegate void Received<TEventArgs>(LiveMember sender, TEventArgs e);
    }
}
