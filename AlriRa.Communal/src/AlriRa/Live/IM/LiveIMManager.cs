/*
 * Bridges the TIM client and the live room: Create subscribes static handlers to TIManager events
 * and Release removes them, with RoomId acting as the filter for all incoming traffic and as the
 * target group for sends. Incoming system reports and group text messages are parsed into
 * LiveMessage and routed to chat, command or system events. Group notices become member add or
 * remove events. Outgoing messages are serialized to JSON and sent as one text element. All state
 * is static, and every event is raised with a null sender.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using AlriRa.Logger;
using AlriRa.QCloud.TIM;
using AlriRa.QCloud.TIM.Messaging;
using Newtonsoft.Json;

namespace AlriRa.Live.IM
{
    public class LiveIMManager
    {
        /// <summary>
        /// Raised for system-conversation group reports on RoomId whose payload parses to a
        /// LiveMessage with a code other than OpCode.文本消息.
        /// </summary>
        public static event EventHandler<LiveMessage> SystemMsgEvent;

        /// <summary>
        /// The tuple holds the sender id, the time formatted as HH:mm:ss and the message; raised
        /// only for OpCode.文本消息.
        /// </summary>
        public static event EventHandler<Tuple<string, string, LiveMessage>> RecvNewMsgEvent;

        /// <summary>
        /// The tuple holds the sender id and the message; raised for every code other than
        /// OpCode.文本消息.
        /// </summary>
        public static event EventHandler<Tuple<string, LiveMessage>> RecvCmdMsgEvent;

        /// <summary>
        /// The argument is the joining member's Identifier taken from the group notice.
        /// </summary>
        public static event EventHandler<string> AddMemberEvent;

        public static event EventHandler<string> RemoveMemberEvent;

        /// <summary>
        /// Must be set before events arrive, since handlers drop anything whose group or
        /// conversation id differs from it.
        /// </summary>
        public static string RoomId
        {
            get;
            set;
        }

        /// <summary>
        /// Used as the sender id when an incoming group message has an empty Sender.
        /// </summary>
        public static string UserId
        {
            get;
            set;
        }

        /// <summary>
        /// Each call adds another subscription, so calling it twice without Release raises every
        /// event twice.
        /// </summary>
        public static void Create()
        {
            TIManager.GroupNotice += TIManager_GroupNotice;
            TIManager.MessageReceived += TIManager_MessageReceived;
        }

        /// <summary>
        /// In C#, removing a handler that was never added has no effect, so calling this without a
        /// prior Create does nothing.
        /// </summary>
        public static void Release()
        {
            TIManager.GroupNotice -= TIManager_GroupNotice;
            TIManager.MessageReceived -= TIManager_MessageReceived;
        }

        /// <summary>
        /// Makes two passes over the batch, system reports first and then group messages, so all
        /// SystemMsgEvent calls in a batch fire before any chat or command events.
        /// </summary>
        private static void TIManager_MessageReceived(object source, ReadOnlyCollection<Message> e)
        {
            foreach (var item in e.Where((x) => x.ConvType == ConvType.SYSTEM))
            {
                if (item == null || item.Elems == null)
                {
                    continue;
                }

                // Only the first GroupReportElem in a message is read; any further ones are
                // ignored.
                var elem = item.Elems.OfType<GroupReportElem>().ToList();
                if (elem == null || elem.Count <= 0 || elem[0].GroupID != RoomId)
                {
                    continue;
                }

                LiveMessage liveMessage = elem[0].UserData.Parse<LiveMessage>();
                // Text-coded payloads are skipped here; chat is delivered only through the group
                // pass below.
                if (liveMessage == null || liveMessage.Code == OpCode.文本消息)
                {
                    continue;
                }

                SystemMsgEvent?.Invoke(null, liveMessage);
            }

            foreach (var item in e.Where((c) => c.ConvType == ConvType.GROUP && c.ConvID == RoomId))
            {
                if (item == null || item.Elems == null || item.Elems.Count == 0 || item.SenderProfile == null)
                {
                    continue;
                }

                // Only the first TextElem is read, and elements of other types are ignored.
                var elem = item.Elems.OfType<TextElem>().ToList();
                if (elem == null || elem.Count == 0)
                {
                    continue;
                }

                var text = elem[0].Content;
                var sender = item.Sender;
                var sendName = item.SenderProfile.NickName;
                var sendFace = item.SenderProfile.FaceUrl;
                // Time falls back from server time to client time to local now, with MinValue
                // meaning unset; e.g. ServerTime unset and ClientTime 10:05:03 yields "10:05:03".
                DateTime dateTime = DateTime.Now;

                if (item.ServerTime != DateTime.MinValue)
                {
                    dateTime = item.ServerTime;
                }
                else if (item.ClientTime != DateTime.MinValue)
                {
                    dateTime = item.ClientTime;
                }

                if (string.IsNullOrEmpty(text))
                {
                    continue;
                }
                // When the text does not parse into a LiveMessage, the message is dropped without
                // raising any event.
                var liveMessage = text.Parse<LiveMessage>();
                if (liveMessage == null)
                {
                    continue;
                }

                sender = string.IsNullOrEmpty(sender) ? UserId : sender;
                if (liveMessage.Code == OpCode.文本消息)
                {
                    RecvNewMsgEvent?.Invoke(null, Tuple.Create(sender, dateTime.ToString("HH:mm:ss"), liveMessage));
                }
                else
                {
                    RecvCmdMsgEvent?.Invoke(null, Tuple.Create(sender, liveMessage));
                }
            }
        }

        /// <summary>
        /// Ignores notices for other groups, and handles only the MEMBER_ADD and MEMBER_QUIT tip
        /// types.
        /// </summary>
        private static void TIManager_GroupNotice(object sender, GroupNotice e)
        {
            if (e == null || e == null || e.GroupID != RoomId)
            {
                return;
            }

            switch (e.TipType)
            {
                case AlriRa.QCloud.TIM.Grouping.GroupNoticeType.MEMBER_ADD:
                    {
                        var userId = e.OpGroupMemberInfo.Identifier;
                        AddMemberEvent?.Invoke(null, userId);
                        break;
                    }
                case AlriRa.QCloud.TIM.Grouping.GroupNoticeType.MEMBER_QUIT:
                    {
                        var userId = e.OpGroupMemberInfo.Identifier;
                        RemoveMemberEvent?.Invoke(null, userId);
                        break;
                    }
            }
        }

        public static void SendMessage(Role role, string sender, string text)
        {
            SendMsg(new LiveMessage(role, sender, text));
        }

        /// <summary>
        /// A non-null textObj overrides text with its Stringify output; e.g. SendCmdMsg(code, null,
        /// "x", "u1") sends Text "x" with UserIds ["u1"].
        /// </summary>
        public static void SendCmdMsg(OpCode code, object textObj = null, string text = null, params string[] userIDs)
        {
            if (textObj != null)
            {
                text = textObj.Stringify();
            }
            SendMsg(new LiveMessage(code, text, userIDs));
        }

        private static void SendMsg(LiveMessage liveMessage)
        {
            // The whole LiveMessage is sent as JSON in one TextElem, which the receiving pass
            // parses back into a LiveMessage.
            var data = new TextElem(JsonConvert.SerializeObject(liveMessage));
            try
            {
                TIManager.SendAsync(RoomId, ConvType.GROUP, data);
            }
            catch (TIMException ex)
            {
                // A TIMException is logged with its code and RoomId and is not rethrown, so the
                // caller gets no failure signal.
                Log<Default>.Error($"发送消息失败:Code==>{ex.Code}, GroupId==>{RoomId},Message==>{ex.Message}");
            }
        }
    }
}
