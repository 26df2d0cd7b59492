/*
 * Shows a small status message whose panel depends on MsgType. Network, device and warning
 * messages close on their own after 3 seconds. Info messages stay until a button is clicked. Every
 * close path goes through FadeOut, which plays the "unload" animation before closing.
 */
using AlriRa.Student.Models.Lessoning;
using AlriRa.Windows;
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace AlriRa.Student.Views.Lessoning
{
    /// <summary>
    /// MsgWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MsgWindow : Window
    {
        public MsgWindow(MsgType type, string message)
        {
            InitializeComponent();
            // Each case makes exactly one panel visible; a MsgType not listed shows no panel and
            // starts no timer.
            switch (type)
            {
                case MsgType.NetWorkError:
                    // The network panel has no text slot, so the message argument is ignored for
                    // this type.
                    NetworkSp.Visibility = Visibility.Visible;
                    StartCloseTimer();
                    break;
                case MsgType.DeviceError:
                    DeviceSp.Visibility = Visibility.Visible;
                    DeviceTxt.Text = message;
                    StartCloseTimer();
                    break;
                case MsgType.Warn:
                    WarnSP.Visibility = Visibility.Visible;
                    WarnTxt.Text = message;
                    StartCloseTimer();
                    break;
                case MsgType.Info:
                    // No timer here, so an Info message stays open until the close or confirm
                    // button calls FadeOut.
                    InfoGd.Visibility = Visibility.Visible;
                    InfoTxt.Text = message;
                    break;
            }
        }

        /// <summary>
        /// 关闭窗口-关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e) => FadeOut();

        /// <summary>
        /// 开始关闭计时器，3秒后自动关闭
        /// </summary>
        private void StartCloseTimer()
        {
            // A local timer with no field reference; Timer_Tick recovers it from the sender to
            // stop it.
            DispatcherTimer dispatcherTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(3)
            };
            dispatcherTimer.Tick += Timer_Tick;
            dispatcherTimer.Start();
        }

        /// <summary>
        /// 关闭窗口-计数器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (sender is DispatcherTimer timer)
            {
                // Stopping and unsubscribing makes the timer fire once, so FadeOut is not repeated
                // every 3 seconds.
                timer.Stop();
                timer.Tick -= Timer_Tick;
                FadeOut();
            }
        }

        /// <summary>
        /// 关闭窗口-确定按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfirmBtn_Click(object sender, RoutedEventArgs e) => FadeOut();

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void FadeOut()
        {
            // If the "unload" resource is not a Storyboard, the window closes at once without
            // animating.
            if (this.FindResource("unload") is Storyboard fadeout)
            {
                // The window closes only after the animation finishes, so the fade is visible;
                // Remove drops the storyboard's effect before Close.
                fadeout.Completed += delegate
                {
                    fadeout.Remove();
                    this.Close();
                };
                fadeout.Begin();
            }
            else this.Close();
        }
    }
}
