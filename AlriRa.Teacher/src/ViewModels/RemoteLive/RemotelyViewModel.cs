/*
 * Runs the teacher's own remote class on top of the shared room base. Loaded enters as main, joins
 * the real-time room as anchor with local audio, and resumes the duration timer when the server
 * already has a live record. StartLive switches between camera and the other types. Its first
 * successful call starts the live record, broadcasts LiveStart, stores it as the group
 * notification and starts the timer. IsLiving decides whether StartLive hits the server and
 * whether closing sends LiveEnd with a report or rolls the teaching status back. The class tools
 * are opened from Operate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using AlriRa.Logger;
using AlriRa.QCloud.TIM;
using AlriRa.QCloud.TIM.Grouping;
using AlriRa.Student.Models.Lessoning;
using AlriRa.Teacher.Models.RemoteLive;
using AlriRa.Teacher.Models.Teaching;
using AlriRa.Teacher.Net.Http;
using AlriRa.Teacher.Views.Teaching.Remotely;
using AlriRa.Windows.Controls;
using AlriRa.Windows.Input;
using ManageLiteAV;
using Newtonsoft.Json.Linq;

namespace AlriRa.Teacher.ViewModels.RemoteLive
{
    /// <summary>
    /// 远程授课（老师本人的课）：上课、下课与报告，实时音视频，以及课堂工具。
    /// </summary>
    public sealed class RemotelyViewModel : LiveRoomViewModel
    {
        /// <summary>
        /// CallContent also acts as call state: Call compares it with EndCallText to decide whether
        /// the button ends the current call.
        /// </summary>
        private const string CallText = "邀请连麦";
        private const string EndCallText = "结束连麦";

        /// <summary>
        /// Set in Loaded and shown in the finish dialog when closing.
        /// </summary>
        private string lessonName;
        private DispatcherTimer liveTimer;
        /// <summary>
        /// Elapsed seconds, seeded from the server record in Loaded and increased by one on every
        /// tick after it is formatted.
        /// </summary>
        private int liveTime;
        /// <summary>
        /// Created on the first camera start and reused afterwards. CloseWindow detaches it from
        /// the engine.
        /// </summary>
        private TXLiteAVVideoView cameraView;
        /// <summary>
        /// Non-null exactly while a hand-raise window is open. Its Closed handler resets this field
        /// to null.
        /// </summary>
        private LaunchHandWindow handWindow;

        private string currentTime;
        /// <summary>
        /// 已上课时长（hh:mm:ss）；未上课为空
        /// </summary>
        public string CurrentTime
        {
            get { return currentTime; }
            private set
            {
                if (string.Equals(currentTime, value, StringComparison.Ordinal)) return;
                currentTime = value;
                OnPropertyChanged(nameof(CurrentTime));
            }
        }

        private bool isLiving;
        /// <summary>
        /// 是否已上课
        /// </summary>
        public bool IsLiving
        {
            get { return isLiving; }
            private set
            {
                if (isLiving == value) return;
                isLiving = value;
                OnPropertyChanged(nameof(IsLiving));
            }
        }

        private LiveType liveType;
        /// <summary>
        /// 直播方式
        /// </summary>
        public LiveType LiveType
        {
            get { return liveType; }
            private set
            {
                if (liveType == value) return;
                liveType = value;
                OnPropertyChanged(nameof(LiveType));
            }
        }

        /// <summary>
        /// Mirrors the value last passed to muteLocalAudio. It starts false after Loaded starts
        /// local audio.
        /// </summary>
        private bool isMuteMic;
        public bool IsMuteMic
        {
            get { return isMuteMic; }
            private set
            {
                if (isMuteMic == value) return;
                isMuteMic = value;
                OnPropertyChanged(nameof(IsMuteMic));
            }
        }

        /// <summary>
        /// 是否课间休息中
        /// </summary>
        public bool IsResting { get; private set; }

        /// <summary>
        /// 举手的学生
        /// </summary>
        public ObservableCollection<StudentInfo> HandList { get; } = new ObservableCollection<StudentInfo>();

        /// <summary>
        /// 已到学生（Live.GetStudentList）：学生列表与随机点名
        /// </summary>
        public ObservableCollection<StudentInfo> StudentInfoList { get; } = new ObservableCollection<StudentInfo>();

        /// <summary>
        /// 随机点名点到的学生
        /// </summary>
        public BulkObservableCollection<StudentInfo> CallStuList { get; } = new BulkObservableCollection<StudentInfo>();

        private StudentInfo callStudent;
        /// <summary>
        /// 连麦中的学生
        /// </summary>
        public StudentInfo CallStudent
        {
            get { return callStudent; }
            private set
            {
                if (callStudent == value) return;
                callStudent = value;
                OnPropertyChanged(nameof(CallStudent));
            }
        }

        private string callContent = CallText;
        /// <summary>
        /// 连麦按钮的文字
        /// </summary>
        public string CallContent
        {
            get { return callContent; }
            private set
            {
                if (string.Equals(callContent, value, StringComparison.Ordinal)) return;
                callContent = value;
                OnPropertyChanged(nameof(CallContent));
            }
        }

        private bool isShowHand;
        /// <summary>
        /// 举手窗口收起后显示举手入口
        /// </summary>
        public bool IsShowHand
        {
            get { return isShowHand; }
            set
            {
                if (isShowHand == value) return;
                isShowHand = value;
                OnPropertyChanged(nameof(IsShowHand));
            }
        }

        private bool isShowStudent;
        /// <summary>
        /// 举手窗口收起后显示连麦中的学生
        /// </summary>
        public bool IsShowStudent
        {
            get { return isShowStudent; }
            set
            {
                if (isShowStudent == value) return;
                isShowStudent = value;
                OnPropertyChanged(nameof(IsShowStudent));
            }
        }

        /// <summary>
        /// 以所选方式上课（首次即开始直播）
        /// </summary>
        public RelayCommand<LiveType> StartLiveCommand { get; }

        /// <summary>
        /// 邀请所选学生连麦，连麦中则结束
        /// </summary>
        public RelayCommand<StudentInfo> CallStudentCommand { get; }

        /// <summary>
        /// 直播预览与分享链接
        /// </summary>
        public RelayCommand PreviewCommand { get; }

        /// <summary>
        /// 下课（关闭窗口）
        /// </summary>
        public RelayCommand CloseCommand { get; }

        /// <summary>
        /// CloseCommand only asks the window to close. Before Loaded, Window is null and the
        /// command does nothing.
        /// </summary>
        public RemotelyViewModel()
        {
            StartLiveCommand = new RelayCommand<LiveType>(StartLive);
            CallStudentCommand = new RelayCommand<StudentInfo>(Call);
            PreviewCommand = new RelayCommand(Preview);
            CloseCommand = new RelayCommand(() => Window?.Close());
        }

        /// <summary>
        /// 进入教室：直播间、实时音视频（主播），已在上课则接着计时。
        /// </summary>
        public async void Loaded(Window win, LessonInfo lessonInfo)
        {
            lessonName = lessonInfo.LessonName;
            // Awaiting EnterAsync first means DataManager holds the fresh credentials before
            // TRTCParams copies them.
            await EnterAsync(win, lessonInfo, true).ConfigureAwait(true);

            var param = new TRTCParams
            {
                sdkAppId = DataManager.Instance.SDKAppId,
                userId = DataManager.Instance.userId,
                userSig = DataManager.Instance.UserSig,
                strRoomId = LessonId,
                role = TRTCRoleType.TRTCRoleAnchor,
                privateMapKey = string.Empty,
                businessInfo = string.Empty,
            };
            ITRTCCloud cloud = DataManager.Instance.trtcCloud;
            // Only audio starts on entering. The camera preview starts when StartLive is called
            // with Camera.
            cloud.enterRoom(ref param, TRTCAppScene.TRTCAppSceneVideoCall);
            cloud.startLocalAudio(TRTCAudioQuality.TRTCAudioQualityDefault);

            // Any live record for the lesson means class already began. Only the first record is
            // used.
            var record = await App.Gateway.PostAsync<List<LiveRecord>>(URLs.Live.QueryLiveRecord, new { lessonId = LessonId }).ConfigureAwait(true);
            if (record.IsSuccess && record.Data?.FirstOrDefault() is LiveRecord live)
            {
                // The elapsed time is server current time minus creation time, never negative. For
                // example, created 10:00:00 and current 10:05:30 gives 330, shown as 00:05:30. If
                // either parse fails, liveTime stays 0 but the class is still resumed.
                if (DateTime.TryParse(live.createdTime, CultureInfo.CurrentCulture, out DateTime created) && DateTime.TryParse(live.currentTime, CultureInfo.CurrentCulture, out DateTime now))
                {
                    liveTime = Math.Max(0, (int)(now - created).TotalSeconds);
                }
                IsLiving = true;
                StartTimer();
            }
        }

        /// <summary>
        /// 关闭前确认下课（或退出）；确认后结束直播、生成授课报告并离开。
        /// </summary>
        /// <returns>是否关闭</returns>
        public bool CloseWindow()
        {
            // The duration is passed only while living, so a class that never started shows no
            // time.
            var finish = new FinishClassWindow { Owner = Window };
            finish.SetData(lessonName, IsLiving ? CurrentTime : null);
            finish.ShowDialog();
            // Cancelling returns false and leaves the room, timer and media untouched.
            if (!finish.IsConfirm)
            {
                return false;
            }

            if (IsLiving)
            {
                // LiveEnd goes to the group, and the group notification is replaced with an empty
                // array so later joiners no longer see a start.
                LiveIMManager.SendCmdMsg(CmdType.LiveEnd, LessonId);
                SetNotification(Array.Empty<LiveMessage>());
                ShowReport(LessonId);
            }
            else
            {
                // The rollback request is fire-and-forget, and its result is ignored.
                _ = App.Gateway.PostAsync(URLs.Course.TeachingStatusRollBack, new { lessonId = LessonId });
            }
            StopTimer();
            // The hand window is closed before Leave, so its Closed handler can still send
            // CancelHands through the IM manager.
            handWindow?.Close();
            Leave();

            ITRTCCloud cloud = DataManager.Instance.trtcCloud;
            // The video view is detached from the engine before preview and audio stop and the
            // room is exited.
            cameraView?.RemoveEngine(cloud);
            cloud.stopLocalPreview();
            cloud.stopLocalAudio();
            cloud.exitRoom();
            return true;
        }

        /// <summary>
        /// 课间休息
        /// </summary>
        /// <param name="timeLength">秒数</param>
        public void StartRest(int timeLength)
        {
            // IsResting is handed to ClassRestWindow the next time it opens. Seconds are sent as
            // invariant text.
            IsResting = true;
            LiveIMManager.SendCmdMsg(CmdType.Rest, string.Empty, timeLength.ToString(CultureInfo.InvariantCulture));
        }

        public void StopRest()
        {
            IsResting = false;
            LiveIMManager.SendCmdMsg(CmdType.RestEnd);
        }

        /// <summary>
        /// 结束连麦
        /// </summary>
        public void StopCallStudent()
        {
            // EndMic is sent only when a student is on the mic. The button text and both
            // indicators reset regardless.
            if (CallStudent is not null)
            {
                LiveIMManager.SendCmdMsg(CmdType.EndMic, CallStudent.Id);
            }
            CallStudent = null;
            CallContent = CallText;
            IsShowHand = false;
            IsShowStudent = false;
        }

        protected override void OnCommand(LiveMessage message, StudentInfo sender)
        {
            // Only hand-raise commands count, compared as a byte code. A null sender or an id
            // already listed adds nothing.
            if (message?.Code == (byte)InsType.Hand && sender is not null && !HandList.Any(x => x.Id == sender.Id))
            {
                HandList.Add(sender);
            }
        }

        /// <summary>
        /// async void because the sign-in branch awaits a gateway call.
        /// </summary>
        protected override async void Operate(OperatorType type)
        {
            switch (type)
            {
                case OperatorType.Hand:
                    Hand();
                    break;
                case OperatorType.SignIn:
                    var signIn = new SignInViewModel();
                    var setting = new SignInWindow { DataContext = signIn, Owner = Window };
                    setting.ShowDialog();
                    if (setting.IsConfirm)
                    {
                        // Sign-in starts on the server only after the settings dialog is
                        // confirmed. A failure shows a toast and no window opens.
                        var launch = await App.Gateway.PostAsync<bool>(URLs.Live.LaunchSignIn, new { lessonId = LessonId }).ConfigureAwait(true);
                        if (!launch.IsSuccess)
                        {
                            Toast.Show(launch.Message);
                            break;
                        }
                        var signInWindow = new StudentSignInWindow { DataContext = signIn, Owner = Window };
                        // The same view model backs both the settings dialog and the live sign-in
                        // window.
                        signIn.Loaded(signInWindow);
                        signInWindow.Show();
                    }
                    break;
                case OperatorType.Mic:
                    // The flag flips first and the engine gets the new value, so repeated clicks
                    // alternate between mute and unmute.
                    IsMuteMic = !IsMuteMic;
                    DataManager.Instance.trtcCloud.muteLocalAudio(IsMuteMic);
                    break;
                case OperatorType.MuteSetting:
                    SaySetting();
                    break;
                case OperatorType.StudentList:
                    // QueryStudentList is not awaited, so the window opens at once and the list
                    // fills when the response arrives. The student list is modal, while the roll
                    // call window is not.
                    QueryStudentList();
                    new StudentListWindow { DataContext = this, Owner = Window }.ShowDialog();
                    break;
                case OperatorType.RandomCall:
                    QueryStudentList();
                    new RollCallWindow { DataContext = this, Owner = Window }.Show();
                    break;
                case OperatorType.ClassRest:
                    new ClassRestWindow(IsResting) { DataContext = this, Owner = Window }.ShowDialog();
                    break;
                case OperatorType.AnswerCard:
                    AnswerCard();
                    break;
                default:
                    // Unmatched types go to the base, which handles Block.
                    base.Operate(type);
                    break;
            }
        }

        private async void StartLive(LiveType type)
        {
            ITRTCCloud cloud = DataManager.Instance.trtcCloud;
            // The preview switches on every call, even after the class has started.
            if (type == LiveType.Camera)
            {
                // The view is placed only when Window is a RemotelyWindow. It is created and added
                // once.
                if (cameraView is null)
                {
                    cameraView = new TXLiteAVVideoView();
                    cameraView.RegEngine(string.Empty, TRTCVideoStreamType.TRTCVideoStreamTypeBig, cloud, true);
                    (Window as RemotelyWindow)?.VideoContainer.Children.Add(cameraView);
                }
                cloud.startLocalPreview(IntPtr.Zero);
            }
            else
            {
                cloud.stopLocalPreview();
            }
            LiveType = type;

            // Only the first start talks to the server. If StartLiveRecord fails, LiveType has
            // already changed but IsLiving stays false, so the next call tries again.
            if (!IsLiving)
            {
                var result = await App.Gateway.PostAsync<bool>(URLs.Live.StartLiveRecord, new { lessonId = LessonId }).ConfigureAwait(true);
                if (!result.IsSuccess)
                {
                    Toast.Show(result.Message);
                    return;
                }
                IsLiving = true;
                // The same LiveStart message is both broadcast and stored as the notification.
                var start = new LiveMessage { Type = 2, Code = CmdType.LiveStart, UserID = LessonId };
                LiveIMManager.SendCmdMsg(start.Code, start.UserID);
                SetNotification(new[] { start });
                StartTimer();
            }
        }

        /// <summary>
        /// 群公告记下直播状态，后进入的成员据此得知已开始直播。
        /// </summary>
        private async void SetNotification(LiveMessage[] messages)
        {
            try
            {
                // ConfigureAwait(false) fits here because only logging follows. Failures are
                // logged and not shown to the user.
                await TIManager.ModifyGroupInfoAsync(new ModifyGroupInfoParameter(LessonId, ModifyGroupInfoFlag.Notification) { Notification = messages.Stringify() }).ConfigureAwait(false);
            }
            catch (Exception exp)
            {
                Log<Default>.Error("修改群公告失败:", exp);
            }
        }

        /// <summary>
        /// Static and given the lesson id, so it reads no view model state after the room is torn
        /// down.
        /// </summary>
        private static async void ShowReport(string lessonId)
        {
            var result = await App.Gateway.PostAsync<JObject>(URLs.Live.GenerateReport, new { lessonId }).ConfigureAwait(true);
            if (result.IsSuccess)
            {
                // The class window is closed by now: the report belongs to the main window.
                new TeachingReportWindow { DataContext = result.Data, Owner = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault() }.Show();
            }
            else
            {
                Toast.Show(result.Message);
            }
        }

        private async void Hand()
        {
            // While a hand window is open, the tool restores and activates it instead of launching
            // again.
            if (handWindow is not null)
            {
                handWindow.Normal();
                handWindow.Activate();
                return;
            }
            var result = await App.Gateway.PostAsync<bool>(URLs.Live.LaunchHands, new { lessonId = LessonId }).ConfigureAwait(true);
            if (!result.IsSuccess)
            {
                Toast.Show(result.Message);
                return;
            }
            LiveIMManager.SendCmdMsg(CmdType.LaunchHands);
            // Each new launch starts with an empty list.
            HandList.Clear();
            handWindow = new LaunchHandWindow { DataContext = this, Owner = Window };
            // Closing the window resets both indicators, tells students hands are cancelled and
            // notifies the server without awaiting.
            handWindow.Closed += (sender, e) =>
            {
                handWindow = null;
                IsShowHand = false;
                IsShowStudent = false;
                LiveIMManager.SendCmdMsg(CmdType.CancelHands);
                _ = App.Gateway.PostAsync(URLs.Live.CancelHands, new { lessonId = LessonId });
            };
            handWindow.Show();
        }

        private void Call(StudentInfo student)
        {
            // During a call the button ends it, whatever student is passed.
            if (CallContent == EndCallText)
            {
                StopCallStudent();
                return;
            }
            if (student is null)
            {
                Toast.Show("请先选择学生");
                return;
            }
            CallStudent = student;
            CallContent = EndCallText;
            LiveIMManager.SendCmdMsg(CmdType.InviteMic, student.Id);
            // 举手窗口收起到教室的举手入口处。
            if (handWindow is { IsVisible: true } && Window is RemotelyWindow remotely)
            {
                handWindow.OriLocation = new Point(handWindow.Left, handWindow.Top);
                handWindow.TargetLocation = remotely.handPanel.PointToScreen(new Point());
                handWindow.StartStoryBoard();
            }
        }

        private void SaySetting()
        {
            var window = new SaySettingWindow { Owner = Window };
            window.ShowDialog();
            if (!window.IsConfirm)
            {
                return;
            }
            // The first strategy sets all-mute. The second and third send seconds parsed from the
            // selected item's Tag, or 0 when unchecked; for example, a Tag of "60" gives 60.
            MuteMsgMember(window.strategyCb1.IsChecked == true ? "Mute" : "UnMute");
            int enterRoom = window.strategyCb2.IsChecked == true ? Seconds(window.strategy2cbx) : 0;
            int interval = window.strategyCb3.IsChecked == true ? Seconds(window.strategy3cbx) : 0;
            // Both values go out as one JSON object with fields enterRoom and interval.
            LiveIMManager.SendCmdMsg(CmdType.SaySetting, string.Empty, new { enterRoom, interval }.Stringify());

            static int Seconds(ComboBox box) => int.Parse(((ComboBoxItem)box.SelectedItem).Tag.ToString(), CultureInfo.InvariantCulture);
        }

        private void AnswerCard()
        {
            var card = new AnswerCardViewModel();
            var setting = new AnswerCardSettingWindow { DataContext = card, Owner = Window };
            setting.ShowDialog();
            if (setting.IsConfirm)
            {
                // The answer card command is sent only after the card's student query calls back,
                // and then the results window opens.
                card.QueryStudentList(() =>
                {
                    LiveIMManager.SendCmdMsg(CmdType.AnswerCard, string.Empty, card.GetAnswer().Stringify());
                    card.Loaded();
                    new AnswerCardCompleteWindow { DataContext = card, Owner = Window }.Show();
                });
            }
        }

        private void Preview()
        {
            var preview = new LivePreviewWindow { Owner = Window };
            // CDNAddress is whatever EnterAsync obtained and may be null.
            preview.SetLiveAddress(CDNAddress);
            preview.SetContentVis(LiveType);
            preview.Show();
        }

        private async void QueryStudentList()
        {
            // This request names the lesson "rid". On success the list is replaced, and a null
            // ArrivedList leaves it empty.
            var result = await App.Gateway.PostAsync<StudentArrived>(URLs.Live.GetStudentList, new { rid = LessonId }).ConfigureAwait(true);
            if (result.IsSuccess)
            {
                StudentInfoList.Clear();
                foreach (var student in result.Data?.ArrivedList ?? new List<StudentInfo>())
                {
                    StudentInfoList.Add(student);
                }
            }
            else
            {
                Toast.Show(result.Message);
            }
        }

        private void StartTimer()
        {
            // Loaded starts the timer only for a resumed class and StartLive only when not yet
            // living, so at most one timer runs.
            liveTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            liveTimer.Tick += LiveTimer_Tick;
            liveTimer.Start();
            // An immediate tick shows the time at once. The post-increment displays the current
            // value, then advances it; for example, 330 shows 00:05:30 and becomes 331.
            LiveTimer_Tick(liveTimer, EventArgs.Empty);
        }

        private void LiveTimer_Tick(object sender, EventArgs e)
        {
            CurrentTime = TimeSpan.FromSeconds(liveTime++).ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
        }

        private void StopTimer()
        {
            // Does nothing when no timer was started. Unhooking Tick and nulling the field let a
            // later StartTimer begin fresh.
            if (liveTimer is not null)
            {
                liveTimer.Stop();
                liveTimer.Tick -= LiveTimer_Tick;
                liveTimer = null;
            }
        }
    }
}
