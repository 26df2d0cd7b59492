/*
 * Wraps the native imsdk.dll instant-messaging SDK behind a static, task-based API. Each request
 * creates a promise whose bound delegate and pointer go to the native call. The call's immediate
 * Result either fails the task at once or leaves it pending until the SDK invokes the callback
 * with a code, a description and a JSON payload. Login runs SetConfig, Init and TIMLogin in that
 * order, and its callback registers the push callbacks and sets isReady; logout uninitializes the
 * SDK, drops the kept delegates and clears isReady. Push callbacks parse JSON into event arguments
 * and raise static events, all but the network-status one off the SDK's thread, and a timer can
 * send a periodic text message while isReady holds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using AlriRa.Logger;
using AlriRa.QCloud.TIM.Conversation;
using AlriRa.QCloud.TIM.Friendship;
using AlriRa.QCloud.TIM.Grouping;
using AlriRa.QCloud.TIM.Messaging;
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM
{
    /// <summary>
    /// State is static and shared by every caller in the process, so logging in, logging out and
    /// event subscriptions all act on one SDK session.
    /// </summary>
    public static class TIManager
    {

        /// <summary>
        /// Shared by every DllImport in NativeMethods so all native entry points use cdecl; the
        /// callback delegate types state Cdecl directly in their own attributes.
        /// </summary>
        private const CallingConvention CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl;

        /// <summary>
        /// Serializes the issuing of native requests across threads. It is held only while a
        /// promise is created and the native call returns, not until the callback arrives, so
        /// several requests can be pending at once.
        /// </summary>
        private static readonly object sync = new object();

        /// <summary>
        /// Holds a strong reference to each delegate handed to the SDK as a push callback, so the
        /// garbage collector cannot reclaim a delegate whose function pointer native code may still
        /// call. Register also treats a non-empty list as "already registered"; its six delegates
        /// fit the initial capacity of eight.
        /// </summary>
        private static readonly List<Delegate> callbacks = new List<Delegate>(8);
        /// <summary>
        /// Created stopped: with both due time and period set to Timeout.Infinite, no tick fires
        /// until Heartbeat(true) changes them.
        /// </summary>
        private static readonly Timer heartbeat = new Timer(Heartbeat, null, Timeout.Infinite, Timeout.Infinite);

        /// <summary>
        /// Set to true only by a successful login callback and cleared by logout, kick or expiry;
        /// while it is false the heartbeat tick sends nothing.
        /// </summary>
        private static bool isReady;

        /// <summary>
        /// Written only by the network-status callback, which then raises StaticPropertyChanged
        /// with this property's name on the SDK's calling thread.
        /// </summary>
        public static NetworkStatus NetworkStatus { get; private set; }

        /// <summary>
        /// Raised on a thread-pool thread with a null sender, after isReady has been cleared and
        /// the heartbeat stopped.
        /// </summary>
        public static event EventHandler Kicked;

        /// <summary>
        /// Raised the same way as Kicked, from the user-signature-expired callback; isReady is
        /// already false and the heartbeat stopped when handlers run.
        /// </summary>
        public static event EventHandler Expired;

        /// <summary>
        /// Raised once per tip with that tip's JSON parsed into a GroupTipsElem, before GroupNotice
        /// for the same tip.
        /// </summary>
        public static event EventHandler<GroupTipsElem> GroupTips;

        /// <summary>
        /// Raised with each group tip, alongside <see cref="GroupTips"/>, in the shape the older
        /// subscribers read.
        /// </summary>
        public static event EventHandler<Messaging.GroupNotice> GroupNotice;

        /// <summary>
        /// Handlers get the whole pushed message array as one collection; when no handler is
        /// attached the JSON is not parsed at all.
        /// </summary>
        public static event EventHandler<ReadOnlyCollection<Message>> MessageReceived;

        /// <summary>
        /// The ConvEvent kind the SDK reports is not passed on; handlers receive only the parsed
        /// conversation array.
        /// </summary>
        public static event EventHandler<ReadOnlyCollection<ConvInfo>> ConversationChanged;

        /// <summary>
        /// The sender is null because the properties are static; NetworkStatus is the only property
        /// raised through it.
        /// </summary>
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;

        #region TIM静态回调

        /// <summary>
        /// The MessageReceived delegate is read when the SDK calls in; Invoke then moves parsing
        /// and handlers to the default scheduler so the SDK's thread returns first. A handler
        /// attached after this point misses this batch.
        /// </summary>
        private static void RecvNewMsg_Callback(string json_msg_array, IntPtr user_data)
        {
            Invoke(MessageReceived, json_msg_array);
        }

        /// <summary>
        /// Same hand-off as the message callback: the current ConversationChanged delegate is
        /// captured and raised off the SDK's thread.
        /// </summary>
        private static void ConvEvent_Callback(ConvEvent conv_event, string json_conv_array, IntPtr user_data)
        {
            Invoke(ConversationChanged, json_conv_array);
        }

        /// <summary>
        /// The SDK hands over an array of tips; each one is raised on its own, in the array's order,
        /// on one thread off the SDK's.
        /// </summary>
        private static async void GroupTipsEvent_Callback(string json_group_tip_array, IntPtr user_data)
        {
            // The SDK's call returns at this await; the loop below runs as one continuation, so
            // tips are raised in array order and never concurrently with each other.
            await TaskScheduler.Default;
            // A null result from Parse falls back to an empty array, so nothing is raised for it.
            foreach (Newtonsoft.Json.Linq.JToken tip in json_group_tip_array.Parse<Newtonsoft.Json.Linq.JArray>() ?? new Newtonsoft.Json.Linq.JArray())
            {
                // Each tip is re-serialized compactly so both events parse the same single-tip
                // JSON independently; a failure inside one Raise is logged there and does not stop
                // the other event or the next tip.
                string json = tip.ToString(Formatting.None);
                Raise(GroupTips, json);
                Raise(GroupNotice, json);
            }
        }

        private static void KickedOffline_Callback(IntPtr user_data)
        {
            // Task.Run moves OnKicked to the thread pool so the native callback returns without
            // waiting on the Kicked handlers.
            _ = Task.Run(OnKicked);
        }

        private static void UserSigExpired_Callback(IntPtr user_data)
        {
            // Same thread-pool hand-off as the kicked callback, so Expired handlers never run on
            // the SDK's thread.
            _ = Task.Run(OnExpired);
        }

        #endregion

        #region TIM回调订阅事件

        /// <summary>
        /// Unlike the other push callbacks this runs its work on the SDK's thread, so
        /// StaticPropertyChanged handlers do too.
        /// </summary>
        private static void NetworkStatusListener_Callback(NetworkStatus status, int code, string desc, IntPtr user_data)
        {
            // Only a Failed status is logged, with the SDK's code and description; other statuses
            // only update the property.
            if (status is NetworkStatus.Failed)
            {
                Log<TIM>.Warn($"Network Status: {status}, Code: {code}, Desc: {desc}");
            }
            // The property is assigned before the change event, so handlers that read
            // NetworkStatus see the new value.
            NetworkStatus = status;
            OnStaticPropertyChanged(nameof(NetworkStatus));
        }

        #endregion

        #region 托管类成员

        /// <summary>
        /// Returns false without calling TIMLogin when SetConfig or Init fails; Init is skipped
        /// when SetConfig fails because &amp;&amp; short-circuits. Otherwise the task completes
        /// true when the callback gets code 0 and faults with TIMException on any other code or on
        /// a non-success Result from TIMLogin itself. Config and init run again on every call.
        /// </summary>
        public static Task<bool> LoginAsync(ulong appID, string userID, string userSign)
        {
            lock (sync)
            {
                if (SetConfig() && Init(appID))
                {
                    // This promise's callback registers the push callbacks and sets isReady before
                    // its base settles the task, so code awaiting LoginAsync sees isReady already
                    // true on success.
                    AsyncLoginPromise promise = new AsyncLoginPromise();
                    return promise.Resolve(NativeMethods.TIMLogin(userID, userSign, (TIMCommCallback)promise, (IntPtr)promise), nameof(NativeMethods.TIMLogin));
                }
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Whatever code the callback gets, it uninitializes the SDK, drops the kept delegates and
        /// clears isReady; the task is true only on code 0. The heartbeat timer keeps running after
        /// logout, but its ticks send nothing once isReady is false.
        /// </summary>
        public static Task<bool> LogoutAsync()
        {
            lock (sync)
            {
                AsyncLogoutPromise promise = new AsyncLogoutPromise();
                return promise.Resolve(NativeMethods.TIMLogout((TIMCommCallback)promise, (IntPtr)promise), nameof(NativeMethods.TIMLogout));
            }
        }

        #region MessageManager

        /// <summary>
        /// Builds a two-key JSON object from the priority and the element array and passes it as
        /// the send parameter. The task yields the SDK's returned message JSON deserialized into a
        /// Message, or faults with TIMException on a non-zero code or a failed Result.
        /// </summary>
        public static Task<Message> SendAsync(string convID, ConvType convType, Priority priority = Priority.Normal, params Elem[] elems)
        {
            lock (sync)
            {
                AsyncDeserializablePromise<Message> promise = new AsyncDeserializablePromise<Message>();
                string json_msg_param = new Dictionary<string, object>(2)
                {
                    { "message_priority", priority },
                    { "message_elem_array", elems },
                }.Stringify();
                return promise.Resolve(NativeMethods.TIMMsgSendNewMsg(convID, convType, json_msg_param, (TIMCommCallback)promise, (IntPtr)promise), nameof(NativeMethods.TIMMsgSendNewMsg));
            }
        }

        /// <summary>
        /// Sends with Priority.Normal by forwarding to the full overload.
        /// </summary>
        public static Task<Message> SendAsync(string convID, ConvType convType, params Elem[] elems)
        {
            return SendAsync(convID, convType, Priority.Normal, elems);
        }

        /// <summary>
        /// The Message is passed where the native call takes a JSON string, so it goes through
        /// Message's conversion to string. Completes true on code 0 and faults with TIMException
        /// otherwise.
        /// </summary>
        public static Task<bool> ReportReadedAsync(string convID, ConvType convType, Message message)
        {
            lock (sync)
            {
                AsyncSuccessfullyPromise promise = new AsyncSuccessfullyPromise();
                return promise.Resolve(NativeMethods.TIMMsgReportReaded(convID, convType, message, (TIMCommCallback)promise, (IntPtr)promise), nameof(NativeMethods.TIMMsgReportReaded));
            }
        }

        /// <summary>
        /// Takes the message parameter as raw JSON, unlike ReportReadedAsync, which takes a
        /// Message.
        /// </summary>
        public static Task<bool> RevokeAsync(string convID, ConvType convType, string json_msg_param)
        {
            lock (sync)
            {
                AsyncSuccessfullyPromise promise = new AsyncSuccessfullyPromise();
                return promise.Resolve(NativeMethods.TIMMsgRevoke(convID, convType, json_msg_param, (TIMCommCallback)promise, (IntPtr)promise), nameof(NativeMethods.TIMMsgRevoke));
            }
        }

        /// <summary>
        /// The parameter object is converted to the JSON string TIMMsgGetMsgList takes, and the
        /// returned message array is deserialized into a read-only collection.
        /// </summary>
        public static Task<ReadOnlyCollection<Message>> GetMessagesAsync(string convID, ConvType convType, GetMessagesParameter parameter)
        {
            lock (sync)
            {
                AsyncDeserializablePromise<ReadOnlyCollection<Message>> promise = new AsyncDeserializablePromise<ReadOnlyCollection<Message>>();
                return promise.Resolve(NativeMethods.TIMMsgGetMsgList(convID, convType, parameter, (TIMCommCallback)promise, (IntPtr)promise), nameof(NativeMethods.TIMMsgGetMsgList));
            }
        }

        #endregion

        #region GroupManager

        /// <summary>
        /// The parameter converts to the creation JSON; the SDK's result JSON is deserialized into
        /// CreateGroupResult.
        /// </summary>
        public static Task<CreateGroupResult> CreateGroupAsync(CreateGroupParameter parameter)
        {
            lock (sync)
            {
                AsyncDeserializablePromise<CreateGroupResult> promise = new AsyncDeserializablePromise<CreateGroupResult>();
                return promise.Resolve(NativeMethods.TIMGroupCreate(parameter, (TIMCommCallback)promise, (IntPtr)promise), nameof(NativeMethods.TIMGroupCreate));
            }
        }

        public static Task<bool> DeleteGroupAsync(string groupID)
        {
            lock (sync)
            {
                AsyncSuccessfullyPromise promise = new AsyncSuccessfullyPromise();
                return promise.Resolve(NativeMethods.TIMGroupDelete(groupID, (TIMCommCallback)promise, (IntPtr)promise), nameof(NativeMethods.TIMGroupDelete));
            }
        }

        /// <summary>
        /// A null helloMessage is marshaled to TIMGroupJoin as a null pointer.
        /// </summary>
        public static Task<bool> JoinGroupAsync(string groupID, string helloMessage = null)
        {
            lock (sync)
            {
                AsyncSuccessfullyPromise promise = new AsyncSuccessfullyPromise();
                return promise.Resolve(NativeMethods.TIMGroupJoin(groupID, helloMessage, (TIMCommCallback)promise, (IntPtr)promise), nameof(NativeMethods.TIMGroupJoin));
            }
        }

        public static Task<bool> QuitGroupAsync(string groupID)
        {
            lock (sync)
            {
                AsyncSuccessfullyPromise promise = new AsyncSuccessfullyPromise();
                return promise.Resolve(NativeMethods.TIMGroupQuit(groupID, (TIMCommCallback)promise, (IntPtr)promise), nameof(NativeMethods.TIMGroupQuit));
            }
        }

        public static Task<bool> DeleteGroupMemberAsync(DeleteGroupMemberParameter parameter)
        {
            lock (sync)
            {
                AsyncSuccessfullyPromise promise = new AsyncSuccessfullyPromise();
                return promise.Resolve(NativeMethods.TIMGroupDeleteMember(parameter, (TIMCommCallback)promise, (IntPtr)promise), nameof(NativeMethods.TIMGroupDeleteMember));
            }
        }

        /// <summary>
        /// The IDs are serialized into a JSON array for the request; called with no arguments, the
        /// params array is empty rather than null.
        /// </summary>
        public static Task<ReadOnlyCollection<GetGroupsInfoResult>> GetGroupInfoAsync(params string[] groupIDs)
        {
            lock (sync)
            {
                AsyncDeserializablePromise<ReadOnlyCollection<GetGroupsInfoResult>> promise = new AsyncDeserializablePromise<ReadOnlyCollection<GetGroupsInfoResult>>();
                return promise.Resolve(NativeMethods.TIMGroupGetGroupInfoList(groupIDs.Stringify(), (TIMCommCallback)promise, (IntPtr)promise), nameof(NativeMethods.TIMGroupGetGroupInfoList));
            }
        }

        /// <summary>
        /// The parameter converts to the modify-info JSON; only success or failure comes back.
        /// </summary>
        public static Task<bool> ModifyGroupInfoAsync(ModifyGroupInfoParameter parameter)
        {
            lock (sync)
            {
                AsyncSuccessfullyPromise promise = new AsyncSuccessfullyPromise();
                return promise.Resolve(NativeMethods.TIMGroupModifyGroupInfo(parameter, (TIMCommCallback)promise, (IntPtr)promise), nameof(NativeMethods.TIMGroupModifyGroupInfo));
            }
        }

        /// <summary>
        /// Unlike the other member calls, the result is a single object deserialized from the SDK's
        /// JSON, not a collection.
        /// </summary>
        public static Task<GetGroupMemberInfos> GetGroupMemberInfosAsync(GetGroupMemberInfosParameter parameter)
        {
            lock (sync)
            {
                AsyncDeserializablePromise<GetGroupMemberInfos> promise = new AsyncDeserializablePromise<GetGroupMemberInfos>();
                return promise.Resolve(NativeMethods.TIMGroupGetMemberInfoList(parameter, (TIMCommCallback)promise, (IntPtr)promise), nameof(NativeMethods.TIMGroupGetMemberInfoList));
            }
        }

        public static Task<bool> ModifyGroupMemberInfoAsync(ModifyGroupMemberInfoParameter parameter)
        {
            lock (sync)
            {
                AsyncSuccessfullyPromise promise = new AsyncSuccessfullyPromise();
                return promise.Resolve(NativeMethods.TIMGroupModifyMemberInfo(parameter, (TIMCommCallback)promise, (IntPtr)promise), nameof(NativeMethods.TIMGroupModifyMemberInfo));
            }
        }

        /// <summary>
        /// Sends no request JSON; the joined-group array comes back deserialized into a read-only
        /// collection.
        /// </summary>
        public static Task<ReadOnlyCollection<GroupBaseInfo>> GetJoinedGroupsAsync()
        {
            lock (sync)
            {
                AsyncDeserializablePromise<ReadOnlyCollection<GroupBaseInfo>> promise = new AsyncDeserializablePromise<ReadOnlyCollection<GroupBaseInfo>>();
                return promise.Resolve(NativeMethods.TIMGroupGetJoinedGroupList((TIMCommCallback)promise, (IntPtr)promise), nameof(NativeMethods.TIMGroupGetJoinedGroupList));
            }
        }

        #endregion

        #region FriendshipManager

        /// <summary>
        /// The parameter converts to the profile-request JSON; the returned array is deserialized
        /// into UserProfile items.
        /// </summary>
        public static Task<ReadOnlyCollection<UserProfile>> GetUserProfilesAsync(GetUserProfilesParameter parameter)
        {
            lock (sync)
            {
                AsyncDeserializablePromise<ReadOnlyCollection<UserProfile>> promise = new AsyncDeserializablePromise<ReadOnlyCollection<UserProfile>>();
                return promise.Resolve(NativeMethods.TIMProfileGetUserProfileList(parameter, (TIMCommCallback)promise, (IntPtr)promise), nameof(NativeMethods.TIMProfileGetUserProfileList));
            }
        }

        #endregion

        #endregion

        #region 特殊API

        /// <summary>
        /// Database and log files both go to a TIM folder under the application base directory,
        /// named after the nested log channel class. True only for Result.Success; any other Result
        /// is logged and makes LoginAsync return false.
        /// </summary>
        private static bool Init(ulong appID)
        {
            string path = Path.Combine(AppContext.BaseDirectory, nameof(TIM));
            Result result = NativeMethods.TIMInit(appID, new { db_path = path, log_path = path, }.Stringify());
            Log<TIM>.Info($"TIMInit: {result}");
            return result is Result.Success;
        }

        /// <summary>
        /// Called from the logout callback whatever its code; the outcome is logged, and the
        /// returned flag is not read there.
        /// </summary>
        private static bool Uninit()
        {
            Result result = NativeMethods.TIMUninit();
            Log<TIM>.Info($"TIMUninit: {result}");
            return result is Result.Success;
        }

        /// <summary>
        /// Registers six push callbacks with the SDK, each wrapped by KeepAlive so the list holds
        /// it. It runs from the login callback on every login attempt, whether or not the login
        /// succeeded.
        /// </summary>
        private static void Register()
        {
            lock (callbacks)
            {
                // Registered once until logout clears the list: a second login must not add a
                // second receive callback, or every message would arrive twice.
                if (callbacks.Count > 0)
                {
                    return;
                }
                // default passes IntPtr.Zero as user_data; none of the push callbacks read it.
                NativeMethods.TIMAddRecvNewMsgCallback(new TIMRecvNewMsgCallback(RecvNewMsg_Callback).KeepAlive(), default);
                NativeMethods.TIMSetConvEventCallback(new TIMConvEventCallback(ConvEvent_Callback).KeepAlive(), default);
                NativeMethods.TIMSetGroupTipsEventCallback(new TIMGroupTipsEventCallback(GroupTipsEvent_Callback).KeepAlive(), default);

                NativeMethods.TIMSetKickedOfflineCallback(new TIMKickedOfflineCallback(KickedOffline_Callback).KeepAlive(), default);
                NativeMethods.TIMSetUserSigExpiredCallback(new TIMUserSigExpiredCallback(UserSigExpired_Callback).KeepAlive(), default);
                NativeMethods.TIMSetNetworkStatusListenerCallback(new TIMNetworkStatusListenerCallback(NetworkStatusListener_Callback).KeepAlive(), default);
            }
        }

        /// <summary>
        /// Only empties the kept-delegate list so the next Register call registers again; it makes
        /// no native call.
        /// </summary>
        private static void Unregister()
        {
            lock (callbacks)
            {
                callbacks.Clear();
            }
        }

        /// <summary>
        /// Turns on the SDK's logcat-style output and file logging and names a fixed relative log
        /// directory. No callback or user data is passed, so only the immediate Result decides
        /// success.
        /// </summary>
        private static bool SetConfig()
        {
            Result result = NativeMethods.TIMSetConfig(new { log_config = new { is_logcat_enabled = true, enable_sdklog_to_file = true, }, log_dir_path = "示例", }.Stringify(), default, default);
            Log<TIM>.Info($"TIMSetConfig: {result}");
            return result is Result.Success;
        }

        /// <summary>
        /// Turns the timer on or off. With 4096 ms as both due time and period, the first beat
        /// comes about four seconds after enabling rather than at once, and disabling sets both
        /// back to Timeout.Infinite.
        /// </summary>
        public static void Heartbeat(bool enable)
        {
            int period = enable ? 4096 : Timeout.Infinite;
            _ = heartbeat.Change(period, period);
        }

        /// <summary>
        /// Timer callback. It returns at its first await, so ticks do not wait for one another and
        /// slow sends can overlap.
        /// </summary>
        private static async void Heartbeat(object state)
        {
            try
            {
                if (isReady)
                {
                    // Sends the current local time, formatted with the round-trip "O" specifier,
                    // as text to the fixed C2C conversation; the returned Message is discarded.
                    _ = await SendAsync("00000", ConvType.C2C, Priority.Normal, new TextElem($"{DateTime.Now:O}")).ConfigureAwait(false);
                }
            }
            catch (TIMException e)
            {
                // Catches only TIMException, the type a failed native Result or a non-zero
                // callback code produces.
                Log<TIM>.Warn("发送心跳消息时产生异常：", e);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Stores the delegate in callbacks and returns the same instance, so what goes to the SDK
        /// is what stays referenced. It takes no lock itself; Register calls it while holding the
        /// callbacks lock.
        /// </summary>
        private static TDelegate KeepAlive<TDelegate>(this TDelegate value) where TDelegate : Delegate
        {
            callbacks.Add(value);
            return value;
        }

        /// <summary>
        /// isReady is cleared first so any tick that checks it from now on skips its send, then the
        /// timer is stopped, and only then do the Kicked handlers run.
        /// </summary>
        private static void OnKicked()
        {
            isReady = false;
            Heartbeat(false);
            Kicked?.Invoke(null, EventArgs.Empty);
        }

        private static void OnExpired()
        {
            isReady = false;
            Heartbeat(false);
            Expired?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// The event delegate is captured when the method is called, so subscriptions made later do
        /// not receive this payload. Awaiting the default scheduler returns control to the SDK's
        /// thread before any parsing.
        /// </summary>
        private static async void Invoke<TEventArgs>(this EventHandler<TEventArgs> @event, string json)
        {
            await TaskScheduler.Default;
            Raise(@event, json);
        }

        /// <summary>
        /// With no handler attached, ?. skips the whole call, including parsing. Parse errors and
        /// exceptions thrown by a handler are caught and logged with the event's text; a throwing
        /// handler stops the remaining handlers in the list, but the caller continues.
        /// </summary>
        private static void Raise<TEventArgs>(this EventHandler<TEventArgs> @event, string json)
        {
            try
            {
                @event?.Invoke(null, json.Parse<TEventArgs>());
            }
            catch (Exception e)
            {
                Log<TIM>.Error($"引发/处理“{@event}”事件时产生异常：", e);
            }
        }

        /// <summary>
        /// Called synchronously, so handlers run on the thread that changed the property.
        /// </summary>
        private static void OnStaticPropertyChanged(string propertyName)
        {
            StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Log channel type behind Log&lt;TIM&gt;: every level passes, written through one default
        /// appender created with the ".TIM" suffix.
        /// </summary>
        private sealed class TIM : Channel
        {
            internal override log4net.Core.Level Level => log4net.Core.Level.All;
            internal override IEnumerable<log4net.Appender.IAppender> Appenders => new[]
                {
                    GetDefaultAppender(".TIM"),
                };
        }

        /// <summary>
        /// Base for every request promise: it supplies a TIMCommCallback bound to its own
        /// OnCallback, and derived types decide how the code and JSON settle the task. The tcs and
        /// handle fields, the Free method and the casts to TIMCommCallback and IntPtr used by
        /// callers come from its base class.
        /// </summary>
        private abstract class AsyncPromise<TResult> : AsyncDelegateRef<TResult, TIMCommCallback>
        {
            /// <summary>
            /// Set once in the constructor; keeping the bound delegate on the promise ties its
            /// lifetime to the promise.
            /// </summary>
            protected sealed override TIMCommCallback Delegate { get; }

            /// <summary>
            /// OnCallback is virtual, so the delegate created here dispatches to the most derived
            /// override.
            /// </summary>
            protected AsyncPromise()
            {
                Delegate = OnCallback;
            }

            /// <summary>
            /// Called with the native function's immediate return value. Success leaves the task
            /// pending for the callback to settle. Any other Result is logged, faults the task with
            /// a TIMException whose code is the Result's integer value, and frees the promise's
            /// GCHandle here instead of in OnCallback.
            /// </summary>
            public virtual Task<TResult> Resolve(Result result, string methodName)
            {
                switch (result)
                {
                    case Result.Success:
                        break;

                    default:
                    {
                        Log<TIM>.Info($"{methodName}: {result}");
                        tcs.SetException(new TIMException((int)result, $"{methodName}: {result}"));
                        // GCHandle is a struct; freeing the local copy releases the same handle
                        // the field holds.
                        GCHandle handle = this.handle;
                        handle.Free();
                        break;
                    }
                }
                return tcs.Task;
            }

            /// <summary>
            /// Derived overrides settle tcs and then call this base from a finally, so the handle
            /// is freed after the task is settled on every callback path.
            /// </summary>
            protected virtual void OnCallback(int code, string desc, string json_params, IntPtr user_data)
            {
                Free();
            }
        }

        /// <summary>
        /// Completes true on code 0 and faults with TIMException(code, desc) otherwise; the finally
        /// runs the base so the handle is freed on both paths, even if settling throws.
        /// </summary>
        private class AsyncSuccessfullyPromise : AsyncPromise<bool>
        {
            protected override void OnCallback(int code, string desc, string json_params, IntPtr user_data)
            {
                try
                {
                    if (code is 0)
                    {
                        tcs.SetResult(true);
                        return;
                    }
                    tcs.SetException(new TIMException(code, desc));
                }
                finally
                {
                    base.OnCallback(code, desc, json_params, user_data);
                }
            }
        }

        /// <summary>
        /// Turns a successful callback's json_params into TResult; a non-zero code faults the task
        /// with TIMException and never deserializes.
        /// </summary>
        private sealed class AsyncDeserializablePromise<TResult> : AsyncPromise<TResult>
        {
            protected override void OnCallback(int code, string desc, string json_params, IntPtr user_data)
            {
                try
                {
                    if (code is 0)
                    {
                        try
                        {
                            // A null json_params makes JsonConvert throw ArgumentNullException,
                            // which, like any parse error, faults the task instead of escaping
                            // into native code.
                            tcs.SetResult(JsonConvert.DeserializeObject<TResult>(json_params));
                        }
                        catch (Exception e)
                        {
                            tcs.SetException(e);
                        }
                        return;
                    }
                    tcs.SetException(new TIMException(code, desc));
                }
                finally
                {
                    base.OnCallback(code, desc, json_params, user_data);
                }
            }
        }

        /// <summary>
        /// Extends the success promise with the login side effects: registering the push callbacks
        /// and setting isReady.
        /// </summary>
        private sealed class AsyncLoginPromise : AsyncSuccessfullyPromise
        {
            protected override void OnCallback(int code, string desc, string json_params, IntPtr user_data)
            {
                try
                {
                    // Runs for every login callback, successful or not; Register does nothing if
                    // delegates are already held.
                    Register();
                }
                finally
                {
                    // isReady is set before the base settles the task, and the finally keeps this
                    // and the handle release even if Register throws.
                    if (code is 0)
                    {
                        isReady = true;
                    }
                    base.OnCallback(code, desc, json_params, user_data);
                }
            }
        }

        /// <summary>
        /// Extends the success promise with the logout teardown, run before the task is settled.
        /// </summary>
        private sealed class AsyncLogoutPromise : AsyncSuccessfullyPromise
        {
            protected override void OnCallback(int code, string desc, string json_params, IntPtr user_data)
            {
                try
                {
                    // Uninit runs before Unregister; a throw from Uninit skips Unregister but not
                    // the finally below.
                    Uninit();
                    Unregister();
                }
                finally
                {
                    // Cleared whatever the callback code, so the heartbeat stops sending even
                    // after a failed logout.
                    isReady = false;
                    base.OnCallback(code, desc, json_params, user_data);
                }
            }
        }

        #region ThirdPartySoftware

        /// <summary>
        /// Shape of every request completion: the promises treat code 0 as success, desc as the
        /// error text and json_params as the result JSON. Both strings arrive as UTF-8 and are
        /// marshaled into managed strings before the delegate runs.
        /// </summary>
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = false)]
        private delegate void TIMCommCallback(int code, [MarshalAs(UnmanagedType.LPUTF8Str)] string desc, [MarshalAs(UnmanagedType.LPUTF8Str)] string json_params, IntPtr user_data);

        /// <summary>
        /// Push-callback shapes: strings, where present, arrive as UTF-8 and a user_data pointer
        /// comes last. Register wires up six of these types.
        /// </summary>
        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = false)]
        private delegate void TIMConvEventCallback(ConvEvent conv_event, [MarshalAs(UnmanagedType.LPUTF8Str)] string json_conv_array, IntPtr user_data);

        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = false)]
        private delegate void TIMFriendAddRequestCallback([MarshalAs(UnmanagedType.LPUTF8Str)] string json_friend_add_request_pendency_array, IntPtr user_data);

        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = false)]
        private delegate void TIMGroupTipsEventCallback([MarshalAs(UnmanagedType.LPUTF8Str)] string json_group_tip_array, IntPtr user_data);

        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = false)]
        private delegate void TIMKickedOfflineCallback(IntPtr user_data);

        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = false)]
        private delegate void TIMLogCallback(LogLevel level, [MarshalAs(UnmanagedType.LPUTF8Str)] string log, IntPtr user_data);

        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = false)]
        private delegate void TIMMsgElemUploadProgressCallback([MarshalAs(UnmanagedType.LPUTF8Str)] string json_msg, uint index, uint cur_size, uint total_size, IntPtr user_data);

        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = false)]
        private delegate void TIMMsgReadedReceiptCallback([MarshalAs(UnmanagedType.LPUTF8Str)] string json_msg_readed_receipt_array, IntPtr user_data);

        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = false)]
        private delegate void TIMMsgRevokeCallback([MarshalAs(UnmanagedType.LPUTF8Str)] string json_msg_locator_array, IntPtr user_data);

        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = false)]
        private delegate void TIMMsgUpdateCallback([MarshalAs(UnmanagedType.LPUTF8Str)] string json_msg_array, IntPtr user_data);

        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = false)]
        private delegate void TIMNetworkStatusListenerCallback(NetworkStatus status, int code, [MarshalAs(UnmanagedType.LPUTF8Str)] string desc, IntPtr user_data);

        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = false)]
        private delegate void TIMOnAddFriendCallback([MarshalAs(UnmanagedType.LPUTF8Str)] string json_identifier_array, IntPtr user_data);

        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = false)]
        private delegate void TIMOnDeleteFriendCallback([MarshalAs(UnmanagedType.LPUTF8Str)] string json_identifier_array, IntPtr user_data);

        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = false)]
        private delegate void TIMRecvNewMsgCallback([MarshalAs(UnmanagedType.LPUTF8Str)] string json_msg_array, IntPtr user_data);

        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = false)]
        private delegate void TIMUpdateFriendProfileCallback([MarshalAs(UnmanagedType.LPUTF8Str)] string json_friend_profile_update_array, IntPtr user_data);

        [UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl, SetLastError = false)]
        private delegate void TIMUserSigExpiredCallback(IntPtr user_data);

        /// <summary>
        /// P/Invoke declarations for imsdk.dll, all using the shared cdecl constant, with LPUTF8Str
        /// string parameters passed as UTF-8. Most requests return a Result at once and report
        /// completion later through a TIMCommCallback plus user_data.
        /// </summary>
        private static class NativeMethods
        {
            // 添加监听 C2C 消息的回调
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern void TIMAddRecvNewMsgCallback(TIMRecvNewMsgCallback cb, IntPtr user_data);

            // 删除监听 C2C 消息的回调
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern void TIMRemoveRecvNewMsgCallback(TIMRecvNewMsgCallback cb);

            // 设置消息的被已读的回调
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern void TIMSetMsgReadedReceiptCallback(TIMMsgReadedReceiptCallback cb, IntPtr user_data);

            // 设置消息的被撤回的回调
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern void TIMSetMsgRevokeCallback(TIMMsgRevokeCallback cb, IntPtr user_data);

            // 设置消息的富媒体元素的上传进度回调
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern void TIMSetMsgElemUploadProgressCallback(TIMMsgElemUploadProgressCallback cb, IntPtr user_data);

            // 注册群变化通知回调
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern void TIMSetGroupTipsEventCallback(TIMGroupTipsEventCallback cb, IntPtr user_data);

            // 注册会话变化回调
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern void TIMSetConvEventCallback(TIMConvEventCallback cb, IntPtr user_data);

            // 设置网络监听的回调。使用此回调会打开相关联的 SDK 的内部监听器
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern void TIMSetNetworkStatusListenerCallback(TIMNetworkStatusListenerCallback cb, IntPtr user_data);

            // 设置互斥登录时被其他终端踢下线的回调
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern void TIMSetKickedOfflineCallback(TIMKickedOfflineCallback cb, IntPtr user_data);

            // 设置用户票据过期的回调，收到该回调时客户应该重新登录以生成新的 UserSig 并进行登录
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern void TIMSetUserSigExpiredCallback(TIMUserSigExpiredCallback cb, IntPtr user_data);

            // 设置资料关系链监听器回调之新增好友
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern void TIMSetOnAddFriendCallback(TIMOnAddFriendCallback cb, IntPtr user_data);

            // 设置资料关系链监听器回调之删除好友
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern void TIMSetOnDeleteFriendCallback(TIMOnDeleteFriendCallback cb, IntPtr user_data);

            // 设置资料关系链监听器回调之更新好友资料
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern void TIMSetUpdateFriendProfileCallback(TIMUpdateFriendProfileCallback cb, IntPtr user_data);

            // 设置资料关系链监听器回调之好友添加请求
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern void TIMSetFriendAddRequestCallback(TIMFriendAddRequestCallback cb, IntPtr user_data);

            // 设置日志回调
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern void TIMSetLogCallback(TIMLogCallback cb, IntPtr user_data);

            // 设置消息的修改的回调
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern void TIMSetMsgUpdateCallback(TIMMsgUpdateCallback cb, IntPtr user_data);

            // 初始化SDK
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMInit(ulong sdk_app_id, [MarshalAs(UnmanagedType.LPUTF8Str)] string json_sdk_config);

            // 卸载SDK
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMUninit();

            // 获取SDK的版本号
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern string TIMGetSDKVersion();

            // 设置全局配置
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMSetConfig([MarshalAs(UnmanagedType.LPUTF8Str)] string json_config, TIMCommCallback cb, IntPtr user_data);

            // 登录
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMLogin([MarshalAs(UnmanagedType.LPUTF8Str)] string user_id, [MarshalAs(UnmanagedType.LPUTF8Str)] string user_sig, TIMCommCallback cb, IntPtr user_data);

            // 登出
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMLogout(TIMCommCallback cb, IntPtr user_data);

            // 创建会话。在界面初始化时候使用
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMConvCreate([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, ConvType conv_type, TIMCommCallback cb, IntPtr user_data);

            // 删除会话
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMConvDelete([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, ConvType conv_type, TIMCommCallback cb, IntPtr user_data);

            // 获取会话列表
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMConvGetConvList(TIMCommCallback cb, IntPtr user_data);

            // 设置会话草稿
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMConvSetDraft([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, ConvType conv_type, [MarshalAs(UnmanagedType.LPUTF8Str)] string json_draft_param);

            // 删除会话草稿
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMConvCancelDraft([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, ConvType conv_type);

            // 发送消息
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMMsgSendNewMsg([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, ConvType conv_type, [MarshalAs(UnmanagedType.LPUTF8Str)] string json_msg_param, TIMCommCallback cb, IntPtr user_data);

            // 上报会话中当前登录账号读到的最后一条消息
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMMsgReportReaded([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, ConvType conv_type, [MarshalAs(UnmanagedType.LPUTF8Str)] string json_msg_param, TIMCommCallback cb, IntPtr user_data);

            // 撤回消息
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMMsgRevoke([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, ConvType conv_type, [MarshalAs(UnmanagedType.LPUTF8Str)] string json_msg_param, TIMCommCallback cb, IntPtr user_data);

            // 从消息索引文件中查找消息列表。传入的各个 locator 需要从当前会话中获取
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMMsgFindByMsgLocatorList([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, ConvType conv_type, [MarshalAs(UnmanagedType.LPUTF8Str)] string json_msg_Locator_array, TIMCommCallback cb, IntPtr user_data);

            // 伪造一个消息列表。这是一个体验式功能，导入的消息在应用重启后不会保留
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMMsgImportMsgList([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, ConvType conv_type, [MarshalAs(UnmanagedType.LPUTF8Str)] string json_msg_array, TIMCommCallback cb, IntPtr user_data);

            // 保存一个本地消息到本地。SDK不会将消息保存到服务器，仅适用于消息体验
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMMsgSaveMsg([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, ConvType conv_type, [MarshalAs(UnmanagedType.LPUTF8Str)] string json_msg_param, TIMCommCallback cb, IntPtr user_data);

            // 获取会话指定的消息列表
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMMsgGetMsgList([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, ConvType conv_type, [MarshalAs(UnmanagedType.LPUTF8Str)] string json_get_msg_param, TIMCommCallback cb, IntPtr user_data);

            // 从本地会话中删除某条信息
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMMsgDelete([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, ConvType conv_type, [MarshalAs(UnmanagedType.LPUTF8Str)] string json_msgdel_param, TIMCommCallback cb, IntPtr user_data);

            // 从本地会话批量的消息列表
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMMsgListDelete([MarshalAs(UnmanagedType.LPUTF8Str)] string conv_id, ConvType conv_type, [MarshalAs(UnmanagedType.LPUTF8Str)] string json_msg_array, TIMCommCallback cb, IntPtr user_data);

            // 下载消息中的附件
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMMsgDownloadElemToPath([MarshalAs(UnmanagedType.LPUTF8Str)] string json_download_elem_param, [MarshalAs(UnmanagedType.LPUTF8Str)] string path, TIMCommCallback cb, IntPtr user_data);

            // 批量发送同一消息
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMMsgBatchSend([MarshalAs(UnmanagedType.LPUTF8Str)] string json_batch_send_param, TIMCommCallback cb, IntPtr user_data);

            // 创建群。此接口将指示后台创建一个群
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMGroupCreate([MarshalAs(UnmanagedType.LPUTF8Str)] string json_group_create_param, TIMCommCallback cb, IntPtr user_data);

            // 删除群。只有群主或者App管理员才可以调用该接口删除群
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMGroupDelete([MarshalAs(UnmanagedType.LPUTF8Str)] string group_id, TIMCommCallback cb, IntPtr user_data);

            // 申请加群
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMGroupJoin([MarshalAs(UnmanagedType.LPUTF8Str)] string group_id, [MarshalAs(UnmanagedType.LPUTF8Str)] string hello_msg, TIMCommCallback cb, IntPtr user_data);

            // 退出某个群。群主不能调用此家口，请使用相关“解散”接口
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMGroupQuit([MarshalAs(UnmanagedType.LPUTF8Str)] string group_id, TIMCommCallback cb, IntPtr user_data);

            // 邀请入群
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMGroupInviteMember([MarshalAs(UnmanagedType.LPUTF8Str)] string json_group_invite_param, TIMCommCallback cb, IntPtr user_data);

            // 删除群成员。只有 Work 和 Meeting 群支持该操作，且只有群主或管理员可以调用该接口。
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMGroupDeleteMember([MarshalAs(UnmanagedType.LPUTF8Str)] string json_group_delete_param, TIMCommCallback cb, IntPtr user_data);

            // 获取本地已同步的群列表
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMGroupGetJoinedGroupList(TIMCommCallback cb, IntPtr user_data);

            // 获取指定的群列表详细信息, 只有Work和Meeting类型支持此接口。
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMGroupGetGroupInfoList([MarshalAs(UnmanagedType.LPUTF8Str)] string json_group_getinfo_param, TIMCommCallback cb, IntPtr user_data);

            // 此接口用于修改群资料，包括群名称、群介绍、头像等等。建议在修改之前先调用 getGroupInfoList 拉取最新到的资料然后对需要修改的资料进行覆盖
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMGroupModifyGroupInfo([MarshalAs(UnmanagedType.LPUTF8Str)] string json_group_modifyinfo_param, TIMCommCallback cb, IntPtr user_data);

            // 拉取群成员的详细资料。该功能可以获取到指定群成员的资料信息，比如成员 ID、加入群时间等。
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMGroupGetMemberInfoList([MarshalAs(UnmanagedType.LPUTF8Str)] string json_group_getmeminfos_param, TIMCommCallback cb, IntPtr user_data);

            // 修改群成员资料
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMGroupModifyMemberInfo([MarshalAs(UnmanagedType.LPUTF8Str)] string json_group_modifymeminfo_param, TIMCommCallback cb, IntPtr user_data);

            // 获取群未决列表
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMGroupGetPendencyList([MarshalAs(UnmanagedType.LPUTF8Str)] string json_group_getpendence_list_param, TIMCommCallback cb, IntPtr user_data);

            // 上报指定时间前的决议已读上报决议已读，群决议的未读计数将会刷新
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMGroupReportPendencyReaded(ulong time_stamp, TIMCommCallback cb, IntPtr user_data);

            // 群主同意申请加群或者拒绝
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMGroupHandlePendency([MarshalAs(UnmanagedType.LPUTF8Str)] string json_group_handle_pendency_param, TIMCommCallback cb, IntPtr user_data);

            // 获取好友资料
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMProfileGetUserProfileList([MarshalAs(UnmanagedType.LPUTF8Str)] string json_get_user_profile_list_param, TIMCommCallback cb, IntPtr user_data);

            // 修改我的用户资料
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMProfileModifySelfUserProfile([MarshalAs(UnmanagedType.LPUTF8Str)] string json_modify_self_user_profile_param, TIMCommCallback cb, IntPtr user_data);

            // 获取好友列表
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMFriendshipGetFriendProfileList(TIMCommCallback cb, IntPtr user_data);

            // 添加好友
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMFriendshipAddFriend([MarshalAs(UnmanagedType.LPUTF8Str)] string json_add_friend_param, TIMCommCallback cb, IntPtr user_data);

            // 同意添加好友请求
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMFriendshipHandleFriendAddRequest([MarshalAs(UnmanagedType.LPUTF8Str)] string json_handle_friend_add_param, TIMCommCallback cb, IntPtr user_data);

            // 修改好友资料
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMFriendshipModifyFriendProfile([MarshalAs(UnmanagedType.LPUTF8Str)] string json_modify_friend_info_param, TIMCommCallback cb, IntPtr user_data);

            // 删除后台以及本地的该好友
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMFriendshipDeleteFriend([MarshalAs(UnmanagedType.LPUTF8Str)] string json_delete_friend_param, TIMCommCallback cb, IntPtr user_data);

            // 检查是否是好友
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMFriendshipCheckFriendType([MarshalAs(UnmanagedType.LPUTF8Str)] string json_check_friend_list_param, TIMCommCallback cb, IntPtr user_data);

            // 创建好友分组
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMFriendshipCreateFriendGroup([MarshalAs(UnmanagedType.LPUTF8Str)] string json_create_friend_group_param, TIMCommCallback cb, IntPtr user_data);

            // 获取好友分组
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMFriendshipGetFriendGroupList([MarshalAs(UnmanagedType.LPUTF8Str)] string json_get_friend_group_list_param, TIMCommCallback cb, IntPtr user_data);

            // 修改好友分组
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMFriendshipModifyFriendGroup([MarshalAs(UnmanagedType.LPUTF8Str)] string json_modify_friend_group_param, TIMCommCallback cb, IntPtr user_data);

            // 删除好友分组
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMFriendshipDeleteFriendGroup([MarshalAs(UnmanagedType.LPUTF8Str)] string json_delete_friend_group_param, TIMCommCallback cb, IntPtr user_data);

            // 拉黑某个用户
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMFriendshipAddToBlackList([MarshalAs(UnmanagedType.LPUTF8Str)] string json_add_to_blacklist_param, TIMCommCallback cb, IntPtr user_data);

            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMFriendshipAddToBlackList(TIMCommCallback cb, IntPtr user_data);

            // 取消拉黑某个用户
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMFriendshipDeleteFromBlackList([MarshalAs(UnmanagedType.LPUTF8Str)] string json_delete_from_blacklist_param, TIMCommCallback cb, IntPtr user_data);

            // 拉取未决的添加请求
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMFriendshipGetPendencyList([MarshalAs(UnmanagedType.LPUTF8Str)] string json_get_pendency_list_param, TIMCommCallback cb, IntPtr user_data);

            // 删除后台的未决请求
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMFriendshipDeletePendency([MarshalAs(UnmanagedType.LPUTF8Str)] string json_delete_pendency_param, TIMCommCallback cb, IntPtr user_data);

            // 上报好友添加请求已读上报所有未决请求已读
            [DllImport("imsdk.dll", CallingConvention = TIManager.CallingConvention)]
            internal static extern Result TIMFriendshipReportPendencyReaded(ulong time_stamp, TIMCommCallback cb, IntPtr user_data);
        }

        #endregion

    }
}
