/*
 * Runs a timed roll call for a live lesson's sign-in window. On load it fetches the lesson's
 * enrolled students, broadcasts a sign-in start command carrying the duration, and starts a
 * one-second countdown. Incoming signed-in messages move students from the pending list to the
 * signed-in list. The session is marked complete when every enrolled student has signed in or the
 * countdown reaches zero. Ending or cancelling broadcasts a sign-end command, posts to the server
 * at most once (guarded by IsExcuted), then stops the timer, detaches the message handler and
 * closes the window on the dispatcher. Loaded must run first, since it stores the window and
 * subscribes to messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Threading;
using AlriRa.ComponentModel;
using AlriRa.Teacher.Models;
using AlriRa.Teacher.Models.Messages;
using AlriRa.Teacher.Models.RemoteLive;
using AlriRa.Teacher.Net.Http;
using AlriRa.Teacher.Views.Teaching.Remotely;
using AlriRa.Logger;
using AlriRa.Net.Http;
using AlriRa.Net.Http.ContentHandler;
using AlriRa.Net.Http.Exceptions;
using AlriRa.Windows.Controls;
using AlriRa.Windows.Input;
using StudentInfo = AlriRa.Teacher.Models.RemoteLive.StudentInfo;

namespace AlriRa.Teacher.ViewModels.RemoteLive
{
    public class SignInViewModel : ViewModelBase
    {
        /// <summary>
        /// Created lazily by StartTimer and set back to null by StopTimer, so null means no
        /// countdown is running.
        /// </summary>
        private DispatcherTimer SignInTimer;
        /// <summary>
        /// Remaining time is kept split into minutes and seconds; each tick takes one second away,
        /// borrowing a minute when seconds reach zero.
        /// </summary>
        private int seconds;
        private int minutes;
        private StudentSignInWindow SignInWindow;
        private bool isCompleted;
        /// <summary>
        /// 签到是否完成标识
        /// </summary>
        public bool IsCompleted
        {
            get { return isCompleted; }
            private set
            {
                if (isCompleted == value)
                {
                    return;
                }

                isCompleted = value;
                OnPropertyChanged(nameof(IsCompleted));
            }
        }

        /// <summary>
        /// Ensures only one of EndSignIn or CancelSignIn sends the end message and server request.
        /// It is also set when the student query fails, so a later end or cancel skips the server
        /// call and only closes.
        /// </summary>
        private bool isExcuted;
        public bool IsExcuted
        {
            get
            {
                return isExcuted;
            }
            set
            {
                if (isExcuted == value)
                {
                    return;
                }

                isExcuted = value;
                OnPropertyChanged(nameof(IsExcuted));
            }
        }

        /// <summary>
        /// Remaining time as mm:ss text, for example "01:30" for 90 seconds left.
        /// </summary>
        private string residueTime;
        public string ResidueTime
        {
            get
            {
                return residueTime;
            }
            set
            {
                if (string.Equals(residueTime, value, StringComparison.Ordinal))
                {
                    return;
                }

                residueTime = value;
                OnPropertyChanged(nameof(ResidueTime));
            }
        }

        /// <summary>
        /// Seconds elapsed since the countdown started, sent to the server as UseTime when sign-in
        /// ends.
        /// </summary>
        private int signInCostTime;
        public int SignInCostTime
        {
            get
            {
                return signInCostTime;
            }
            set
            {
                if (signInCostTime == value)
                {
                    return;
                }

                signInCostTime = value;
                OnPropertyChanged(nameof(SignInCostTime));
            }
        }

        /// <summary>
        /// Starts true and is cleared only after the student query succeeds, so a failed query
        /// leaves the view busy.
        /// </summary>
        private bool isBusy = true;
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                if (isBusy == value)
                {
                    return;
                }

                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        private ObservableCollection<StudentInfo> allStudentList = new ObservableCollection<StudentInfo>();
        public ObservableCollection<StudentInfo> AllStudentList
        {
            get
            {
                return allStudentList;
            }
            private set
            {
                // Compares references, so assigning a new collection instance always raises the
                // change notification.
                if (object.Equals(AllStudentList, value))
                {
                    return;
                }

                allStudentList = value;
                OnPropertyChanged(nameof(AllStudentList));
            }
        }

        /// <summary>
        /// Sign-in duration in seconds. It is sent with the start command and split into minutes
        /// and seconds by InitTimer.
        /// </summary>
        private int signInTime = 60;
        public int SignInTime
        {
            get
            {
                return signInTime;
            }
            set
            {
                if (signInTime == value)
                {
                    return;
                }

                signInTime = value;
                OnPropertyChanged(nameof(SignInTime));
            }
        }

        private ObservableCollection<StudentInfo> signInUnCompleteStuList = new ObservableCollection<StudentInfo>();
        public ObservableCollection<StudentInfo> SignInUnCompleteStuList
        {
            get
            {
                return signInUnCompleteStuList;
            }
            private set
            {
                if (object.Equals(SignInUnCompleteStuList, value))
                {
                    return;
                }

                signInUnCompleteStuList = value;
                OnPropertyChanged(nameof(SignInUnCompleteStuList));
            }
        }


        private ObservableCollection<StudentInfo> signInCompleteStuList = new ObservableCollection<StudentInfo>();
        public ObservableCollection<StudentInfo> SignInCompleteStuList
        {
            get
            {
                return signInCompleteStuList;
            }
            private set
            {
                if (object.Equals(SignInCompleteStuList, value))
                {
                    return;
                }

                signInCompleteStuList = value;
                OnPropertyChanged(nameof(SignInCompleteStuList));
            }
        }

        public RelayCommand CancelSignInCommand { get; }

        public RelayCommand EndSignInCommand { get; }

        public SignInViewModel()
        {
            CancelSignInCommand = new RelayCommand(Cancel);
            EndSignInCommand = new RelayCommand(EndSignIn);
        }

        public void Loaded(StudentSignInWindow sign)
        {

            // Lets WPF bindings observe these collections under a lock taken on each collection
            // object itself.
            System.Windows.Data.BindingOperations.EnableCollectionSynchronization(SignInUnCompleteStuList, SignInUnCompleteStuList);
            System.Windows.Data.BindingOperations.EnableCollectionSynchronization(SignInCompleteStuList, SignInCompleteStuList);
            SignInWindow = sign;
            LiveIMManager.RecvCmdMsgEvent += LiveIMManager_RecvCmdMsgEvent;
            // Fire-and-forget async call; the start broadcast and the countdown follow only if it
            // succeeds.
            QueryStudentArrivedDetail();
        }

        /// <summary>
        /// The timer stops first so no further ticks fire. The handler is removed so incoming
        /// messages stop reaching this model. The close is queued through the dispatcher because
        /// callers may continue on a thread-pool thread.
        /// </summary>
        private void Colse()
        {
            StopTimer();
            LiveIMManager.RecvCmdMsgEvent -= LiveIMManager_RecvCmdMsgEvent;
            Dispatcher.BeginInvoke(new Action(CheckClose));
        }

        private async void EndSignIn()
        {
            if (!IsExcuted)
            {
                IsExcuted = true;
                LiveIMManager.SendCmdMsg((byte)RoomMessageType.SignEnd, string.Empty, string.Empty);
                // ConfigureAwait(false) lets the rest of the method, including Colse, run off the
                // UI thread. UseTime is the elapsed seconds at this moment.
                RequestResult<bool> result = await App.Gateway.PostAsync<bool>(URLs.Live.EndSignIn, new { RoomId = DataManager.Instance.roomId, UseTime = SignInCostTime }).ConfigureAwait(false);
                if (!result.IsSuccess)
                {
                    Toast.Show("", Windows.Controls.NotificationType.Error);
                    Log<Default>.Error("结束签到失败:" + result.Message);
                }
            }

            // Reached even when IsExcuted was already set, so a repeated end only closes the
            // window.
            Colse();
        }

        /// <summary>
        /// 二次验证
        /// </summary>
        /// <param name="msg">消息提示ms</param>
        private bool SecondCheck(String msg)
        {
            // Modal dialog owned by the sign-in window; ShowDialog blocks until the user answers,
            // and IsOk reports the choice.
            MsgWindow msgWindow = new MsgWindow(MsgType.Info, msg)
            {
                Owner = SignInWindow
            };
            msgWindow.ShowDialog();
            return msgWindow.IsOk;
        }
        /// <summary>
        /// 查询签到的学员
        /// </summary>
        private async void QueryStudentArrivedDetail()
        {
            // ConfigureAwait(true) keeps the continuation on the UI thread, where the collections
            // are replaced and the DispatcherTimer is created. The room id is passed as the
            // lessonId query value.
            RequestResult<List<SignUpStudents>> result = await App.Gateway.GetAsync<List<SignUpStudents>>(string.Format(System.Globalization.CultureInfo.CurrentCulture, URLs.Students.QueryStudentByLessonId + "?lessonId=" + DataManager.Instance.roomId, Array.Empty<object>())).ConfigureAwait(true);
            if (result.IsSuccess)
            {
                if (result.Data != null)
                {
                    List<StudentInfo> tempList = new List<StudentInfo>();
                    foreach (var item in result.Data)
                    {
                        StudentInfo student = new StudentInfo()
                        {
                            Id = item.StudentId,
                            Name = item.StudentName,
                            ImageUrl = item.StudentFaceAddress
                        };
                        tempList.Add(student);
                    }

                    // Both collections hold the same StudentInfo instances, and the pending list
                    // starts as the full roster.
                    AllStudentList = new ObservableCollection<StudentInfo>(tempList);
                    SignInUnCompleteStuList = new ObservableCollection<StudentInfo>(tempList);
                }

                // Sent even when Data is null, in which case the roster stays empty. The duration
                // is sent as text, such as "60".
                LiveIMManager.SendCmdMsg((byte)RoomMessageType.Sign, string.Empty, SignInTime.ToString());
                InitTimer();
                IsBusy = false;
            }
            else
            {
                // Marks the session as executed, so a later end or cancel skips the broadcast and
                // the post and only closes the window.
                IsExcuted = true;
                Log<Default>.Error("获取学员报名信息失败:" + result.Message);
                Toast.Show("", Windows.Controls.NotificationType.Error);
            }
        }

        /// <summary>
        /// 取消签到
        /// </summary>
        private void Cancel()
        {
            // Once sign-in is complete (everyone signed in or time ran out), the cancel command
            // ends sign-in normally and skips the confirmation.
            if (IsCompleted)
            {
                EndSignIn();
                return;
            }

            if (!SecondCheck("是否结束签到"))
            {
                return;
            }

            // Reached only when the user confirms in the dialog; otherwise sign-in continues
            // unchanged.
            CancelSignIn();
        }

        /// <summary>
        /// 发起取消签到请求
        /// </summary>
        private async void CancelSignIn()
        {
            if (!IsExcuted)
            {
                IsExcuted = true;
                LiveIMManager.SendCmdMsg((byte)RoomMessageType.SignEnd, string.Empty, string.Empty);
                RequestResult<bool> result = await App.Gateway.PostAsync<bool>(URLs.Live.CancelSignIn, new { RoomId = DataManager.Instance.roomId }).ConfigureAwait(false);
                if (!result.IsSuccess)
                {
                    Toast.Show("", Windows.Controls.NotificationType.Error);
                    Log<Default>.Error("取消签到失败:" + result.Message);
                }
            }

            Colse();
        }
        /// <summary>
        /// im消息
        /// </summary>
        private void LiveIMManager_RecvCmdMsgEvent(object sender, System.Tuple<LiveMessage, AlriRa.Teacher.Models.RemoteLive.StudentInfo> e)
        {
            LiveMessage message = e.Item1;
            StudentInfo stu = e.Item2;
            // Ignores non-SignedIn commands, messages with no student or an empty id, and messages
            // carrying the current user's own id.
            if (message == null || message.Code != (byte)InsType.SignedIn || stu == null || string.IsNullOrEmpty(stu.Id) || stu.Id == DataManager.Instance.userId)
            {
                return;
            }
            // Invoke runs the update synchronously on the UI thread, because the lists are bound
            // to the view.
            Dispatcher.Invoke(new Action(() =>
            {

                // A student who has already signed in is ignored, so repeated messages do not add
                // duplicates.
                if (SignInCompleteStuList.Any(x => x.Id == stu.Id))
                {
                    return;
                }

                // Only students on the fetched roster are moved; ids not in the pending list are
                // dropped.
                if (SignInUnCompleteStuList.Any(x => x.Id == stu.Id))
                {
                    SignInUnCompleteStuList.Remove(SignInUnCompleteStuList.FirstOrDefault(x => x.Id == stu.Id));
                    SignInCompleteStuList.Add(stu);
                    // Completion is judged by counts; for example, with 30 enrolled students the
                    // 30th sign-in stops the timer. SignInCostTime then keeps the value from the
                    // last tick.
                    if (AllStudentList.Count == SignInCompleteStuList.Count)
                    {
                        StopTimer();
                        IsCompleted = true;
                    }
                }
            }));
        }

        /// <summary>
        /// 初始化定时器
        /// </summary>
        private void InitTimer()
        {
            // For example, 90 seconds gives minutes = 1 and seconds = 30, shown as "01:30".
            minutes = SignInTime / 60;
            seconds = SignInTime % 60;
            ResidueTime = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:D2}", minutes) + ":" + string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:D2}", seconds);
            StartTimer();
        }

        private void StartTimer()
        {
            if (SignInTimer == null)
            {
                // A DispatcherTimer raises Tick on the dispatcher of the thread that creates it,
                // so the handler updates bound properties on the UI thread.
                SignInTimer = new DispatcherTimer();
                SignInTimer.Interval = TimeSpan.FromSeconds(1);
                SignInTimer.Tick += SignInTimer_Tick;
                SignInTimer.Start();
            }
        }

        private void SignInTimer_Tick(object sender, EventArgs e)
        {
            // When seconds is zero, a minute is borrowed (01:00 becomes 00:59). At 00:00 the timer
            // is stopped instead, which happens on the tick after the display first reaches 00:00.
            if (seconds == 0)
            {
                if (minutes > 0)
                {
                    minutes--;
                    seconds = 59;
                }
                else
                {
                    StopTimer();
                }
            }
            else
            {
                seconds--;
            }
            // For example, with SignInTime 60 and 00:45 remaining, the elapsed cost is 60 - 45 =
            // 15.
            SignInCostTime = SignInTime - ((minutes * 60) + seconds);
            ResidueTime = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:D2}", minutes) + ":" + string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:D2}", seconds);
            // Reaching 00:00 marks sign-in complete, so Cancel then ends the session normally.
            if (seconds == 0 && minutes == 0)
            {
                IsCompleted = true;
            }
        }

        private void StopTimer()
        {
            if (SignInTimer != null)
            {
                SignInTimer.Stop();
                // Detaching the handler and clearing the field lets a later StartTimer create a
                // fresh timer.
                SignInTimer.Tick -= SignInTimer_Tick;
                SignInTimer = null;
            }
        }

        private void CheckClose()
        {
            // The field is null if Loaded was never called, and then nothing is closed.
            if (SignInWindow != null)
            {
                this.SignInWindow.Close();
            }
        }
    }

}
