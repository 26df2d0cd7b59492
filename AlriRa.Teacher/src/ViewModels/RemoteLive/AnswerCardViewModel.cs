/*
 * Runs a teacher-side answer card for a live class. It sets up option rows, counts down the answer
 * time, tallies the answers that students send over the live message channel, and scores them once
 * the teacher picks the correct answer. QueryStudentList loads the arrived students and their
 * count, which the tally uses as the denominator and as the set of students allowed to answer.
 * Loaded starts the countdown, builds the AnswerInfos rows and subscribes to incoming commands,
 * and each accepted message then goes through RefreshAnswerData. Finish handles the Close and
 * Answer commands, and Answer opens SetAnswersWindow bound to this instance, where the selected
 * Options become Answers that StatisticaResults scores.
 */
using AlriRa.Net.Http;
using AlriRa.Teacher.Models.Messages;
using AlriRa.Teacher.Models.RemoteLive;
using AlriRa.Teacher.Net.Http;
using AlriRa.Teacher.Views.Teaching.Remotely;
using AlriRa.Windows.Controls;
using AlriRa.Windows.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace AlriRa.Teacher.ViewModels.RemoteLive
{
    /// <summary>
    /// 答题卡模型
    /// </summary>
    public class AnswerCardViewModel : AlriRa.ComponentModel.ViewModelBase
    {
        //创建锁
        private static readonly object LockObject = new object();
        /// <summary>
        /// 答题卡定时器
        /// </summary>
        private System.Windows.Threading.DispatcherTimer AnswerTimer;

        /// <summary>
        /// 倒计时秒数
        /// </summary>
        private int seconds;
        /// <summary>
        /// 倒计时分
        /// </summary>
        private int minutes;
        /// <summary>
        /// 是否已提前处理
        /// </summary>
        private bool IsHandled;

        /// <summary>
        /// Keyed by student id, it records who has already been counted so that a repeated answer
        /// message from the same student is ignored; the value is the student's name.
        /// </summary>
        private Dictionary<string, string> StuDic = new Dictionary<string, string>();

        /// <summary>
        /// 完整答案格式 abcdef
        /// </summary>
        public BulkObservableCollection<object> Options { get; } = new BulkObservableCollection<object>();

        /// <inheritdoc cref="Type"/>
        private int _Type = 1;
        /// <summary>
        /// 题目类型
        /// </summary>
        public int Type
        {
            get { return _Type; }
            set
            {
                // Options are rebuilt through OnTypeChanged before the change is announced, so
                // anything reacting to Type already sees the matching option set. Type values used
                // in this class are 0 for true/false, 1 for single choice and 2 for multiple
                // choice.
                if (_Type != value)
                {
                    _Type = value;
                    OnTypeChanged();
                    OnPropertyChanged(nameof(Type));
                }
            }
        }

        /// <inheritdoc cref="Count"/>
        private int _Count = 4;
        /// <summary>
        /// 选项数量
        /// </summary>
        public int Count
        {
            get { return _Count; }
            set
            {
                if (_Count != value)
                {
                    // Rebuilds Options with the new count; for a true/false question the count is
                    // ignored and two options are always used.
                    _Count = value;
                    OnCountChanged();
                    OnPropertyChanged(nameof(Count));
                }
            }
        }

        /// <inheritdoc cref="Time"/>
        private int _Time;
        /// <summary>
        /// 答题时间（秒）
        /// </summary>
        public int Time
        {
            get { return _Time; }
            set
            {
                // Value in seconds, read by InitTimer when Loaded runs and by GetAnswer; changing
                // it after Loaded does not alter a countdown that is already running.
                if (_Time == value) return;
                _Time = value;
                OnPropertyChanged(nameof(Time));
            }
        }

        /// <inheritdoc cref="ResidueTime"/>
        private string _ResidueTime;
        /// <summary>
        /// 练习倒计时时间
        /// </summary>
        public string ResidueTime
        {
            get { return _ResidueTime; }
            set
            {
                // Holds the countdown as "mm:ss" text, written by InitTimer and on every timer
                // tick.
                if (string.Equals(_ResidueTime, value))
                    return;
                _ResidueTime = value;
                OnPropertyChanged(nameof(ResidueTime));
            }
        }

        /// <inheritdoc cref="RightRatio"/>
        private double _RightRatio;
        /// <summary>
        /// 正确率
        /// </summary>
        public double RightRatio
        {
            get { return _RightRatio; }
            set
            {
                if (_RightRatio == value) return;
                _RightRatio = value;
                OnPropertyChanged(nameof(RightRatio));
            }
        }

        /// <inheritdoc cref="QuestionName"/>
        private string _QuestionName;
        /// <summary>
        /// 题型名
        /// </summary>
        public string QuestionName
        {
            get { return _QuestionName; }
            set
            {
                if (string.Equals(_QuestionName, value))
                    return;
                _QuestionName = value;
                OnPropertyChanged(nameof(QuestionName));
            }
        }

        /// <summary>
        /// 已选中的正确答案
        /// </summary>
        public string[] Answers
        {
            get
            {
                // Recomputed on every read from the OptionEntity items whose IsSelected is set, so
                // it always reflects the current selection in SetAnswersWindow, in Options order.
                return Options.OfType<OptionEntity>().Where(e => e.IsSelected).Select(m => m.Name).ToArray();
            }
        }

        /// <inheritdoc cref="StudentsCount"/>
        private int _StudentsCount;
        /// <summary>
        /// 到课人数
        /// </summary>
        public int StudentsCount
        {
            get { return _StudentsCount; }
            // Set only by QueryStudentList; every ratio in this class divides by it.
            private set
            {
                if (_StudentsCount == value) return;
                _StudentsCount = value;
                OnPropertyChanged(nameof(StudentsCount));
            }
        }

        /// <inheritdoc cref="CompleteStus"/>
        private int _CompleteStus;
        /// <summary>
        /// 已答题人数
        /// </summary>
        public int CompleteStus
        {
            get { return _CompleteStus; }
            // Raised once per distinct arrived student in RefreshAnswerData, and compared with
            // StudentsCount to detect that everyone has answered.
            private set
            {
                if (_CompleteStus == value) return;
                _CompleteStus = value;
                OnPropertyChanged(nameof(CompleteStus));
            }
        }

        /// <inheritdoc cref="IsOver"/>
        private bool _IsOver;
        /// <summary>
        /// 已结束答题
        /// </summary>
        public bool IsOver
        {
            get { return _IsOver; }
            // Set once the teacher confirms the correct answer; from then on incoming answer
            // messages are rejected by the handler's filter.
            private set
            {
                if (_IsOver == value) return;
                _IsOver = value;
                OnPropertyChanged(nameof(IsOver));
            }
        }

        /// <inheritdoc cref="IsComplete"/>
        private bool _IsComplete;
        /// <summary>
        /// 是否已完成
        /// </summary>
        public bool IsComplete
        {
            get { return _IsComplete; }
            // Set when every arrived student has answered or when an answer is confirmed; while it
            // is true, Close neither sends the end-answering command nor releases the handlers.
            private set
            {
                if (_IsComplete == value) return;
                _IsComplete = value;
                OnPropertyChanged(nameof(IsComplete));
            }
        }

        /// <inheritdoc cref="AnswerInfos"/>
        private ObservableCollection<AnswerInfo> _AnswerInfos = new ObservableCollection<AnswerInfo>();
        /// <summary>
        /// 答题信息列
        /// </summary>
        public ObservableCollection<AnswerInfo> AnswerInfos
        {
            get { return _AnswerInfos; }
            // Multiple-choice tallies replace the whole collection after sorting, so the setter
            // raises the change that lets bindings pick up the new instance.
            private set
            {
                if (Equals(_AnswerInfos, value)) return;
                _AnswerInfos = value;
                OnPropertyChanged(nameof(AnswerInfos));
            }
        }

        /// <inheritdoc cref="StudentList"/>
        private ObservableCollection<StudentInfo> _StudentList = new ObservableCollection<StudentInfo>();
        /// <summary>
        /// 已到学生列表
        /// </summary>
        public ObservableCollection<StudentInfo> StudentList
        {
            get { return _StudentList; }
            private set
            {
                if (Equals(_StudentList, value)) return;
                _StudentList = value;
                OnPropertyChanged(nameof(StudentList));
            }
        }

        /// <summary>
        /// 完成答题命令
        /// </summary>
        public RelayCommand<object> FinishCommand { get; }

        /// <summary>
        /// 统计结果命令
        /// </summary>
        public RelayCommand StatisticaResultsCommand { get; }


        public AnswerCardViewModel()
        {
            FinishCommand = new RelayCommand<object>(Finish);
            StatisticaResultsCommand = new RelayCommand(StatisticaResults);
            // Property setters only act on a change, so the constructor fills Options directly;
            // with the default Type of 1 this gives four options.
            InvalidOptions(4);
        }

        /// <summary>
        /// 页面Loaded时执行
        /// </summary>
        /// <remarks>
        /// 在这里进行各类初始化工作
        /// </remarks>
        public void Loaded()
        {
            // Order matters: the timer reads Time, InitOptions reads Type, Options and
            // StudentsCount, and the message handler is attached last so no answer is tallied
            // before the rows exist.
            InitTimer();//初始化时间定时器
            InitOptions();//初始化答题选项
            LiveIMManager.RecvCmdMsgEvent += LiveIMManager_RecvCmdMsgEvent;
        }

        /// <summary>
        /// 收到答题结果指令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LiveIMManager_RecvCmdMsgEvent(object sender, Tuple<LiveMessage, StudentInfo> e)
        {
            LiveMessage msg = e.Item1;
            StudentInfo stu = e.Item2;
            // Only messages with Code 41 from a known student other than the teacher's own user id
            // are accepted, and none once IsOver is set.
            if (msg != null && msg.Code == 41 && stu != null && !string.IsNullOrEmpty(stu.Id) && stu.Id != DataManager.Instance.userId && !IsOver)
            {
                //处理数据
                Dispatcher.Invoke(() =>
                {
                    // Deserialization and tallying run on the UI thread through Dispatcher.Invoke,
                    // so the bound collections are changed on the thread that owns them.
                    AnswerDetail detail = LiveIMManager.Deserialize<AnswerDetail>(msg.Text);
                    // A message without selected answers is dropped entirely, leaving that student
                    // counted as unanswered.
                    if (detail != null && detail.SelectedAnswers != null && detail.SelectedAnswers.Length > 0)
                    {
                        // Missing id or name in the payload falls back to the sender's own
                        // details, so the arrived-list lookup and dedupe can still work.
                        if (string.IsNullOrEmpty(detail.UserId))
                            detail.UserId = stu.Id;
                        if (string.IsNullOrEmpty(detail.UserName))
                            detail.UserName = stu.Name;
                        //开始刷新数据
                        RefreshAnswerData(detail);
                    }
                });
            }
        }

        // 处理选项,初始有几个选项，完整答案格式 abcdef，最多6个，重置所有获得次数
        private void InitOptions()
        {
            // The unanswered row starts at 100% with SelectedCount equal to every arrived student,
            // and gets StudentList as its AnswerStus; UpdateUnAnswerData then counts it down as
            // answers arrive.
            AnswerInfo info = new AnswerInfo() { fontSize = 14, OptionName = "未作答", SelectedRatio = 100, SelectedCount = StudentsCount, AnswerStus = StudentList };
            //阐明题目类型、初始化未作答选项

            QuestionName = Type == 0 ? "判断题" : Type == 1 ? "单选题" : "多选题";
            // Single choice and true/false get one row per option name plus the unanswered row at
            // the end; multiple choice starts with only the unanswered row, because combination
            // rows are created as answers come in.
            if (Type == 1 || Type == 0)
            {
                //将选项添加到信息列
                foreach (var name in Options.OfType<OptionEntity>().Select(x => x.Name))
                {
                    AnswerInfo answerInfo = new AnswerInfo()
                    {
                        OptionName = name,
                    };
                    AnswerInfos.Add(answerInfo);
                }
                //并添加未作答选项
                AnswerInfos.Add(info);
            }
            else if (Type == 2)
            {
                AnswerInfos.Add(info);
            }

        }
        // 刷新数据
        private void RefreshAnswerData(AnswerDetail detail)
        {
            // Every message is checked and counted inside the lock, so the dedupe check and the
            // count update happen together.
            lock (LockObject)
            {
                //不在已到学生列表里的学生不作统计
                if (detail == null) return;
                // Students not in the arrived list are not counted at all.
                if (StudentList.FirstOrDefault(x => x.Id == detail.UserId) == null)
                {
                    //未找到该学生信息
                    return;
                }
                // A student already in StuDic has been counted, so later submissions change
                // nothing.
                if (StuDic.Keys.Any(x => x == detail.UserId))
                {
                    //已提交过，不再重复提交统计
                    return;
                }
                StuDic.Add(detail.UserId, detail.UserName);
                // The submitter is counted even if no row matches their choice below; in that case
                // UpdateAnswerData receives null and leaves the rows as they are.
                CompleteStus++; //更新已提交人数
                //选项选择人数更新
                if (Type == 1 || Type == 0)
                {
                    //找到指定选项,做更新操作
                    AnswerInfo info = AnswerInfos.FirstOrDefault(x => x.OptionName == detail.SelectedAnswers[0]);
                    // Only the first selected answer is used for single choice and true/false.
                    UpdateAnswerData(info, detail);
                }
                else if (Type == 2)
                {
                    // Letters are joined in the order sent, e.g. ["A","C"] becomes "AC", and that
                    // text names the combination row.
                    string name = string.Join("", detail.SelectedAnswers);
                    AnswerInfo info = AnswerInfos.FirstOrDefault(x => x.OptionName == name);
                    if (info != null)
                        UpdateAnswerData(info, detail);
                    else
                    {
                        // First student to pick this combination: ratio is 1/StudentsCount rounded
                        // to two places, then times 100. With 30 students, 1/30 = 0.0333 → 0.03 →
                        // 3.
                        AnswerInfo info2 = new AnswerInfo() { OptionName = name, SelectedRatio = Math.Round(1.0 / StudentsCount, 2) * 100, SelectedCount = 1 };
                        // Longer combination names get smaller text: 3–4 letters use 16, 5–6 use
                        // 12, 7–8 use 8, and other lengths keep the AnswerInfo default.
                        switch (name.Length)
                        {
                            case 3:
                            case 4:
                                info2.fontSize = 16;
                                break;
                            case 5:
                            case 6:
                                info2.fontSize = 12;
                                break;
                            case 7:
                            case 8:
                                info2.fontSize = 8;
                                break;
                            default:
                                break;
                        }
                        StudentInfo stu = new() { Id = detail.UserId, Name = detail.UserName };
                        info2.AnswerStus.Add(stu);
                        AnswerInfos.Insert(0, info2); //插入到第一个位置
                    }
                    // Rows are sorted by OptionName into a new collection, which replaces
                    // AnswerInfos and raises its change notification; the insert at position 0 is
                    // therefore reordered right away.
                    AnswerInfos = new ObservableCollection<AnswerInfo>(AnswerInfos.OrderBy(x => x.OptionName));
                }
                //未作答选项更新
                UpdateUnAnswerData(detail);

                //全部学生都已提交则结束计时
                if (CompleteStus == StudentsCount)
                {
                    // Once every arrived student is counted the countdown stops and IsComplete is
                    // set, so Close will no longer send the end-answering command.
                    StopTimer();
                    IsComplete = true;
                }
            }
        }

        /// <summary>
        /// 更新选项选择人数数据
        /// </summary>
        /// <param name="info"></param>
        /// <param name="detail"></param>
        private void UpdateAnswerData(AnswerInfo info, AnswerDetail detail)
        {
            if (info != null)
            {
                // Count and ratio move together; with 30 students and 7 picks, 7/30 = 0.2333 →
                // 0.23 → 23.
                info.SelectedCount++;
                info.SelectedRatio = Math.Round(info.SelectedCount * 1.0 / StudentsCount, 2) * 100;
                StudentInfo stu = new StudentInfo();
                stu.Id = detail.UserId;
                stu.Name = detail.UserName;
                info.AnswerStus.Add(stu);
            }
        }

        /// <summary>
        /// 更新未答信息里的人数数据
        /// </summary>
        /// <param name="detail"></param>
        private void UpdateUnAnswerData(AnswerDetail detail)
        {
            // The unanswered row is found by its display name, so it must match the name
            // InitOptions gave it.
            AnswerInfo info = AnswerInfos.FirstOrDefault(x => x.OptionName == "未作答");
            if (info != null)
            {
                // When the last unanswered student answers, the row is removed instead of showing
                // zero; with 3 students the count goes 3, 2, 1 and then the row disappears.
                if (info.SelectedCount == 1)
                {
                    //如果只剩一个了，直接移除信息
                    AnswerInfos.Remove(info);
                }
                else
                {
                    //未作答人数--
                    info.SelectedCount--;
                    // Recomputed like the option rows; with 30 students and 29 still unanswered,
                    // 29/30 = 0.9667 → 0.97 → 97.
                    info.SelectedRatio = Math.Round(info.SelectedCount * 1.0 / StudentsCount, 2) * 100;
                    //未作答里面找到stu，移除
                    StudentInfo stu = info.AnswerStus.FirstOrDefault(x => x.Id == detail.UserId);
                    if (stu != null)
                        info.AnswerStus.Remove(stu);
                }

            }
        }

        /// <summary>
        /// 处理命令
        /// </summary>
        /// <param name="obj">
        /// 命令
        /// Close 关闭
        /// Answer 答案
        /// </param>
        private void Finish(object obj)
        {
            // The command parameter is compared as text; anything other than "Close" or "Answer"
            // does nothing.
            if (obj == null) return;
            if (obj.ToString() == "Close")
            {
                //未完成时发指令结束答题并释放
                if (!IsComplete)
                {
                    // Closing before completion tells students answering is over and detaches this
                    // view model from the timer and message events; closing after completion does
                    // neither here.
                    LiveIMManager.SendCmdMsg(CmdType.SmsAnswerOver, "", "");
                    Release();
                }

            }
            else if (obj.ToString() == "Answer")
            {
                //查看结果
                if (!IsHandled)
                {
                    // IsHandled makes the stop and the end-answering command happen only on the
                    // first "Answer", while the answer dialog can be opened again each time.
                    IsHandled = true;
                    StopTimer();
                    LiveIMManager.SendCmdMsg(CmdType.SmsAnswerOver, "", "");
                }

                SetAnswer();
            }
        }

        /// <summary>
        /// 是否确认结束答题器
        /// </summary>
        /// <returns></returns>
        private bool FinishAnswer()
        {
            // Asks for confirmation only while answers are still incomplete, and sends the
            // end-answering command only if the teacher agrees; when complete it returns true
            // without asking.
            if (!IsComplete)
            {
                MsgWindow msg = new MsgWindow(MsgType.Info, "是否提前结束答题");
                msg.Owner = GetWindow<AnswerCardCompleteWindow>();
                msg.ShowDialog();
                if (msg.IsOk)
                {
                    //发指令结束答题
                    LiveIMManager.SendCmdMsg(CmdType.SmsAnswerOver, "", "");
                }
               
                return msg.IsOk;
            }
            return true;
           
        }

        /// <summary>
        /// Returns the first loaded window of type T among the application's windows, or null when
        /// none is loaded, in which case callers set a null Owner.
        /// </summary>
        public static T GetWindow<T>() where T : Window
        {
            foreach (Window defaultitem in Application.Current.Windows)
            {
                if (defaultitem.IsLoaded)
                {
                    var defaultview = defaultitem as T;
                    if (defaultview != null)
                        return defaultview;
                }
            }
            return default;
        }

        /// <summary>
        /// 设置正确答案
        /// </summary>
        private void SetAnswer()
        {
            // The dialog's DataContext is this view model, so option selections made there update
            // Options and therefore Answers.
            SetAnswersWindow setAnswersWindow = new SetAnswersWindow();
            setAnswersWindow.Owner = GetWindow<AnswerCardCompleteWindow>();
            setAnswersWindow.DataContext = this;
            setAnswersWindow.ShowDialog();
            // Only a confirmed dialog ends the session; cancelling leaves IsOver false, so answers
            // can still be counted.
            if (setAnswersWindow.IsConfirm)
            {
                //确定设置了结果
                IsOver = true;
                IsComplete = true;
            }
        }

        /// <summary>
        /// 统计结果
        /// </summary>
        private void StatisticaResults()
        {
            // With nothing selected the call returns early and earlier marks and RightRatio stay
            // as they were.
            if (Answers.Length == 0) return;
            //统计结果，选中几个为正确选项并统计正确率。
            if (Type == 1 || Type == 0)
            {
                // IsRight flags are cleared first, so only the row for the current answer stays
                // marked if the teacher picks a different answer.
                foreach (var item in AnswerInfos)
                    item.IsRight = false;
                // The first row whose name equals the chosen answer is marked right and the loop
                // stops.
                foreach (var item in AnswerInfos)
                {
                    if (item.OptionName == Answers[0])
                    {
                        item.IsRight = true;
                        break;
                    }
                }

            }
            else if (Type == 2)
            {
                // Each combination row except the unanswered one is judged against Answers. With
                // Answers A, B, C: "ABC" is right, "AB" is half right, "ABD" is neither.
                foreach (var item in AnswerInfos)
                {
                    if (item.OptionName != "未作答")
                    {
                        item.IsRight = Check(GetStringArray(item.OptionName));
                        item.IsHalfRight = CheckHalf(GetStringArray(item.OptionName));
                    }
                }
            }
            // RightRatio is recomputed after the flags are set, since it reads IsRight and
            // IsHalfRight.
            StatisticsRightRatio();
 
        }

        /// <summary>
        /// 统计正确率
        /// </summary>
        private void StatisticsRightRatio()
        {
            // Full credit goes to each student in the first right row and half credit to each
            // student in every half-right row.
            AnswerInfo info = AnswerInfos.FirstOrDefault(x => x.IsRight);
            var halfinfo = AnswerInfos.ToList().FindAll(x => x.IsHalfRight);
            double num = 0;
            if (info != null)
            {
                num += info.AnswerStus.Count;
            }
            if (halfinfo != null)
            {
                if (halfinfo.Count > 0)
                {
                    foreach (var item in halfinfo)
                    {
                        num += item.AnswerStus.Count * 0.5;
                    }
                }
            }
            // Divides by students who answered, not by arrived students. Example: 10 answered, 4
            // right and 3 half right give (4 + 1.5) / 10 = 0.55 → 55; no answers yields 0.
            RightRatio = CompleteStus <= 0 ? 0 : Math.Round(num / CompleteStus, 2) * 100;


        }

        /// <summary>
        /// 校验正确答案，答案和该选项一致
        /// </summary>
        /// <param name="ans"></param>
        /// <returns></returns>
        private bool Check(string[] ans)
        {
            // Equal length plus no correct answer missing means the same letters in any order, so
            // Answers A, C matches the row "CA".
            return ans.Length == Answers.Length  //数量对了
                && Answers.Except(ans).ToArray().Length == 0; //且每个元素都相等了
        }

        /// <summary>
        /// 不确定单双选项，都转变为数组
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private string[] GetStringArray(string str)
        {
            // Splits a row name into single-letter strings, "ACD" → ["A","C","D"], so it can be
            // compared with Answers; empty or null text returns null.
            if (string.IsNullOrEmpty(str)) return null;
            string[] array = new string[str.Length];
            for (int i = 0; i < str.Length; i++)
            {
                array[i] = str.Substring(i, 1);
            }

            return array;
        }


        /// <summary>
        ///  如果第二坑，是部分对，且交集元素数量，等于第二坑里，部分对的数量，另外，排除掉这些重复元素后差值为0，则为半对
        /// </summary>
        /// <param name="ans"></param>
        /// <returns></returns>
        private bool CheckHalf(string[] ans)
        {
            // Half right means fewer letters than the correct answer and every chosen letter is
            // correct. With Answers A, B, C: "AB" passes; "AD" fails because the intersection has
            // one letter while two were chosen.
            if (ans.Length < Answers.Length)
            {
                //第二坑里选的个数小于正确答案个数 正确|D|E
                string[] rights = Answers.Intersect(ans).ToArray();   //获取到交集的数量
                return rights.Length == ans.Length //部分对的数量等于半对的数量
                    && ans.Except(rights).ToArray().Length == 0;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 获取当前的答案卡信息对象
        /// </summary>
        /// <returns></returns>
        public AnswerCard GetAnswer()
        {
            // Only type, option count and time are placed on the card; student answers and results
            // are not included.
            AnswerCard card = new AnswerCard
            {
                questionType = Type,
                optionCount = Count,
                answerTime = Time,
            };
            return card;
        }

        /// <summary>
        /// 当答题选择发生改变时，重置Options
        /// </summary>
        private void OnTypeChanged()
        {
            InvalidOptions(Count);
        }

        /// <summary>
        /// 当选项数量发生改变时，重置Options
        /// </summary>
        private void OnCountChanged()
        {
            InvalidOptions(Count);
        }

        /// <summary>
        /// True/false always gets two entries whatever count is; single and multiple choice take
        /// count entries; any other Type leaves Options as it was.
        /// </summary>
        private void InvalidOptions(int count)
        {
            switch (Type)
            {
                case 0: //判断题
                    Options.Reset(OptionEntity.Take(2));
                    break;
                case 1: //单项选择题
                case 2: //多项选择题
                    Options.Reset(OptionEntity.Take(count));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 获取已到学生列表
        /// </summary>
        /// <param name="successAction">成功回调函数</param>
        public async void QueryStudentList(Action successAction)
        {
            // ConfigureAwait(true) resumes on the calling context, so the collections and counts
            // below are set on the UI thread.
            var result = await App.Gateway.PostAsync<StudentArrived>(Net.Http.URLs.Live.GetStudentList, new { rid = DataManager.Instance.roomId }).ConfigureAwait(true);

            if (result.IsSuccess)
            {
                // An empty or missing arrived list changes nothing and does not invoke
                // successAction, and no message is shown in that case.
                if (result.Data != null && result.Data.ArrivedList != null && result.Data.ArrivedList.Count > 0)
                {
                    //处理已到学生列表
                    StudentList = new ObservableCollection<StudentInfo>(result.Data.ArrivedList);
                    StudentsCount = StudentList.Count;
                    successAction?.Invoke();
                }
            }
            else
            {
                Toast.Show("获取已到学生列表失败，请稍候重试", ToastType.Warning);
                Logger.Log<Logger.Default>.Error(result.Message);
            }
        }

        /// <summary>
        /// 初始化定时器
        /// </summary>
        private void InitTimer()
        {
            //开始计时器
            minutes = Time / 60;
            // Time is split into minutes and seconds, e.g. 95 seconds gives 1 and 35 and the text
            // "01:35".
            seconds = Time % 60;
            ResidueTime = string.Format(CultureInfo.CurrentCulture, "{0:D2}", minutes) + ":" + string.Format(CultureInfo.CurrentCulture, "{0:D2}", seconds);
            //开始计时任务
            StartTimer();
        }

        /// <summary>
        /// 开始计时任务
        /// </summary>
        private void StartTimer()
        {
            // A new timer is created on each start; a DispatcherTimer ticks on the UI thread, so
            // the countdown fields are only touched there.
            AnswerTimer = new System.Windows.Threading.DispatcherTimer();
            AnswerTimer.Interval = TimeSpan.FromSeconds(1);
            AnswerTimer.Tick += AnswerTimer_Tick;
            AnswerTimer.Start();
        }

        /// <summary>
        /// 倒计时任务
        /// </summary>
        /// <param name="sender">定时器</param>
        /// <param name="e">事件参数</param>
        private void AnswerTimer_Tick(object sender, EventArgs e)
        {
            // 倒计时任务表达式
            if (seconds == 0)
            {
                // When seconds reach zero a minute is borrowed, so 01:00 becomes 00:59 on the next
                // tick.
                if (minutes > 0)
                {
                    minutes--;
                    seconds = 59;
                }
                else
                {
                    // At 00:00 the timer stops; the text written after this branch is also
                    // "00:00", since both fields are zero.
                    ResidueTime = "00:00";
                    StopTimer();
                }
            }
            else
            {
                seconds--;
            }
            ResidueTime = string.Format(CultureInfo.CurrentCulture, "{0:D2}", minutes) + ":"
                                           + string.Format(CultureInfo.CurrentCulture, "{0:D2}", seconds);
        }

        /// <summary>
        /// 停止定时器
        /// </summary>
        private void StopTimer()
        {
            // The null check lets StopTimer be called more than once from the tick, Finish,
            // RefreshAnswerData and Release without failing.
            if (AnswerTimer != null)
            {
                AnswerTimer.Stop();
                AnswerTimer.Tick -= AnswerTimer_Tick;
                AnswerTimer = null;
            }
        }

        /// <summary>
        /// Called only from Finish on Close; after it, answer messages are no longer received and
        /// the countdown has stopped.
        /// </summary>
        private void Release()
        {
            StopTimer();
            LiveIMManager.RecvCmdMsgEvent -= LiveIMManager_RecvCmdMsgEvent;
        }
    }
}
