/*
 * Shows a live lesson in a maximized window and manages its chrome: toolbar show/hide animations,
 * cursor hiding, the feedback list toggle, and closing. On Loaded, the window maximizes itself and
 * hands itself and the lesson to a LiveWindowViewModel, if that is the DataContext. Mouse idleness
 * is tracked in two ways that take turns. StartMouseTimer polls once per second and hides the
 * cursor and toolbar. StopMouseTime instead attaches a mouse-move handler that brings them back.
 * Closing asks the view model whether to confirm first, and the view model's CloseWindow shuts the
 * stream down.
 */
using AlriRa.Student.Communal;
using AlriRa.Student.Models.Preparing;
using AlriRa.Student.ViewModels.Lessoning;
using AlriRa.Student.Views.Preparing;
using AlriRa.Windows;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace AlriRa.Student.Views.Lessoning
{
    /// <summary>
    /// LiveWindow.xaml 的交互逻辑
    /// </summary>
    public sealed partial class LiveWindow : ChromeWindow, IPreventable
    {
        /// <summary>
        /// Message exposed through IPreventable; its text says a lesson is in progress and the
        /// classroom must be closed before retrying.
        /// </summary>
        string IPreventable.Reason => "课节正在进行中，请关闭当前教室后重试...";
        /// <summary>
        /// Null whenever polling is off; StartMouseTimer creates a fresh timer and StopMouseTime
        /// stops, unsubscribes and clears it.
        /// </summary>
        private DispatcherTimer Timer_MouseMove; //监听鼠标停止移动计时器
        /// <summary>
        /// The four storyboards are looked up once in the constructor; the "as" cast leaves a field
        /// null if the resource is not a Storyboard, which is why every use goes through "?.".
        /// </summary>
        private readonly Storyboard sb_ShowTools; //显示工具栏动画
        private readonly Storyboard sb_HideTools; //隐藏工具栏动画
        private readonly Storyboard sb_ShowMsgs; //显示消息框动画
        private readonly Storyboard sb_HideMsgs; //隐藏消息框动画

        /// <summary>
        /// 课节信息
        /// </summary>
        public LessonInfo LessonInfo { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public LiveWindow(LessonInfo lessonInfo)
        {
            // Runs before FindResource so that resources declared in this window's XAML are
            // already loaded when looked up.
            InitializeComponent();
            LessonInfo = lessonInfo;
            //获取动画控件
            sb_ShowTools = FindResource("Sb_ShowTools") as Storyboard;
            sb_HideTools = FindResource("Sb_HideTools") as Storyboard;
            sb_ShowMsgs = FindResource("Sb_ShowMsgs") as Storyboard;
            sb_HideMsgs = FindResource("Sb_HideMsgs") as Storyboard;
            //添加关闭窗口事件
            this.Unloaded += LiveWindow_Unloaded;
            // Deferred to Loaded so the view model receives a window that is already in the visual
            // tree; nothing is passed if DataContext is not a LiveWindowViewModel at that point.
            this.Loaded += delegate
            {
                this.WindowState = WindowState.Maximized;
                if (DataContext is LiveWindowViewModel model)
                {
                    model.Loaded(this, lessonInfo);
                }
            };
        }

        /// <summary>
        /// 关闭窗口时停止监听鼠标移动时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LiveWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Besides stopping the timer, this also attaches the mouse-move handler, so a hidden
            // cursor can still reappear.
            StopMouseTime();
        }

        /// <summary>
        /// 开始监听鼠标
        /// </summary>
        private void StartMouseTimer()
        {
            this.Timer_MouseMove = new DispatcherTimer();
            this.Timer_MouseMove.Tick += Timer_MouseMove_Tick;
            this.Timer_MouseMove.Interval = new TimeSpan(0, 0, 1); //间隔1秒            
            // After polling starts, the mouse-move handler is detached, so only the timer changes
            // the cursor while it runs.
            this.Timer_MouseMove.Start();
            //清理鼠标移动事件
            Mouse.RemoveMouseMoveHandler(this, LiveMouseMove);
        }

        /// <summary>
        /// 停止鼠标监听
        /// </summary>
        private void StopMouseTime()
        {
            // Guarded so that calling this with no timer running still works and just attaches the
            // handler.
            if (this.Timer_MouseMove != null)
            {
                this.Timer_MouseMove.Stop();
                this.Timer_MouseMove.Tick -= Timer_MouseMove_Tick;
                this.Timer_MouseMove = null;
            }
            // Takes over from the timer: with polling stopped, mouse movement is what restores the
            // cursor.
            Mouse.AddMouseMoveHandler(this, LiveMouseMove);
        }

        /// <summary>
        /// 鼠标移动用于在隐藏鼠标后重新显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LiveMouseMove(object sender, MouseEventArgs e)
        {
            // Acts only when the cursor was hidden by the tick handler; it restores the arrow and
            // replays the show-toolbar animation, since Grid_MouseEnter ignores its arguments.
            if (base.Cursor == Cursors.None)
            {
                base.Cursor = Cursors.Arrow;
                Grid_MouseEnter(null, null);
            }
        }

        /// <summary>
        /// 轮询鼠标是否停止移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_MouseMove_Tick(object sender, EventArgs e)
        {
            // Any exception thrown during a tick is caught and ignored, so the timer keeps
            // ticking.
            try
            {
                // While the pointer is over Operate, the idle count is reset and nothing is
                // hidden.
                if (this.Operate.IsMouseOver)
                {
                    MouseMonitorHelper.CheckCount = 0;
                    return;
                }
                // The counter counts consecutive ticks on which HaveUsedTo returns false; any true
                // result resets it to 0.
                if (!MouseMonitorHelper.HaveUsedTo())
                {
                    MouseMonitorHelper.CheckCount++;
                    // With the 1-second interval, three idle ticks in a row mean about 3 seconds
                    // of idleness. The count then goes back to 0, and the cursor and toolbar are
                    // hidden.
                    if (MouseMonitorHelper.CheckCount == 3)
                    {
                        MouseMonitorHelper.CheckCount = 0;
                        base.Cursor = Cursors.None;
                        this.Grid_MouseLeave(null, null);
                    }
                }
                else
                {
                    MouseMonitorHelper.CheckCount = 0;
                }
            }
            catch { }
        }

        /// <summary>
        /// 鼠标进入窗口区域
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Pauses the opposite animation first so the two storyboards do not run against each
            // other; Grid_MouseLeave mirrors this.
            this.sb_HideTools?.Pause();
            this.sb_ShowTools?.Begin();
        }

        /// <summary>
        /// 鼠标离开窗口区域
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            this.sb_ShowTools?.Pause();
            this.sb_HideTools?.Begin();
        }

        /// <summary>
        /// 点击显示教师反馈切换按钮--手动切换列表可见模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.CheckBox box)
            {
                // Checked hides the feedback list and unchecked shows it; an indeterminate (null)
                // state leaves the visibility as it is.
                if (box.IsChecked == true)
                {
                    this.MsgControl.Visibility = Visibility.Collapsed;
                }
                else if (box.IsChecked == false)
                {
                    this.MsgControl.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 切换窗口模式，直播窗口还原大小。
        /// </summary>
        internal void Restore()
        {
            // Maximizes, shows and activates the window, then calls SwitchToThisWindow to bring it
            // to the foreground even if it was minimized or hidden.
            this.WindowState = WindowState.Maximized;
            this.Show();
            this.Activate();
            WindowExtensions.SwitchToThisWindow(this);
        }

        /// <summary>
        /// 最小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Min_Click(object sender, RoutedEventArgs e)
        {
            base.WindowState = WindowState.Minimized; //最小化
        }

        /// <summary>
        /// 关闭推拉流
        /// </summary>
        public void CloseWindow()
        {
            // Does nothing unless the DataContext is a LiveWindowViewModel.
            if (DataContext is LiveWindowViewModel model)
            {
                model.CloseWindow();
            }
        }

        /// <summary>
        /// 正常关闭直播窗口
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // When the view model is present, this method decides cancellation itself and
            // base.OnClosing is not called.
            if (DataContext is LiveWindowViewModel model)
            {
                // IsCloseLive false means the user is leaving by choice, so a confirmation dialog
                // decides; closing is cancelled unless the dialog returns true.
                if (!model.IsCloseLive)
                {
                    InfoWindow info;
                    // A mic-specific warning is shown while IsShowMic is set; otherwise the view
                    // model's ExitText is used.
                    if (model.IsShowMic) info = new InfoWindow("正与老师连麦中,确定退出直播间吗?", false);
                    else info = new InfoWindow(model.ExitText, false);
                    info.Owner = this;
                    if (info.ShowDialog() == true)
                    {
                        this.CloseWindow();
                        e.Cancel = false;
                    }
                    else e.Cancel = true;
                }
                else
                {
                    // The close always goes ahead in this branch. The view model's CloseWindow is
                    // skipped when IsOtherEquipmentLogin is set.
                    ChromiumView.Reload();
                    if (!model.IsOtherEquipmentLogin)
                    {
                        this.CloseWindow();
                    }
                    e.Cancel = false;
                }
            }
            else base.OnClosing(e);
        }
    }
}
