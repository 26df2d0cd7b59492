/*
 * Counts down once a second in its text and closes itself when the count reaches zero.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace AlriRa.Student.Views.Lessoning
{
    /// <summary>
    /// 签到窗口：显示签到剩余的秒数，时间到自动关闭；签到成功时由视图模型关闭。
    /// </summary>
    public partial class SigninWindow : Window
    {
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private int seconds;

        public SigninWindow(int seconds)
        {
            InitializeComponent();
            this.seconds = seconds;
            TimeTxt.Text = $"剩余 {seconds} 秒";
            timer.Tick += Timer_Tick;
            // A duration of 0 or less means no limit: the window waits for the sign-in.
            if (seconds > 0) timer.Start();
            // Stops the ticking however the window closes.
            Closed += delegate { timer.Stop(); };
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // The decrement comes first: starting from 3, the ticks show 2, 1 and 0, and the third
            // tick, about three seconds in, closes the window.
            TimeTxt.Text = $"剩余 {--seconds} 秒";
            if (seconds <= 0) Close();
        }
    }
}
