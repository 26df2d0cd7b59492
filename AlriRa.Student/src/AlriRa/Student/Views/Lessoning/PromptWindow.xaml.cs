/*
 * Shows a short prompt for a hand-raise or mic-call action, with an icon chosen by OperateType and
 * the given text. It then closes itself once after 3 seconds, with no fade and no buttons.
 */
using AlriRa.Student.Models.Lessoning;
using AlriRa.Windows;
using System;
using System.Windows;
using System.Windows.Threading;

namespace AlriRa.Student.Views.Lessoning
{
    /// <summary>
    /// PromptWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PromptWindow : Window
    {
        public PromptWindow(OperateType operateType,string text)
        {
            InitializeComponent();
            // Each listed OperateType picks its own icon resource through R.Get; any other value
            // leaves imgIcon unset, but the text still shows.
            switch (operateType)
            {
                case OperateType.LauchHand:
                    imgIcon.Source = R.Get<System.Windows.Media.Imaging.BitmapFrame>("直播.发起举手");
                    break;
                case OperateType.HandSuccess:
                    imgIcon.Source = R.Get<System.Windows.Media.Imaging.BitmapFrame>("直播.举手成功");
                    break;
                case OperateType.CancelHand:
                    imgIcon.Source = R.Get<System.Windows.Media.Imaging.BitmapFrame>("直播.取消举手");
                    break;
                case OperateType.StartCall:                    
                    imgIcon.Source = R.Get<System.Windows.Media.Imaging.BitmapFrame>("直播.发起连麦");
                    break;
            }
            MsgTxt.Text = text;        
            StartCloseTimer();
        }
        /// <summary>
        /// 开始关闭计时器，3秒后自动关闭
        /// </summary>
        private void StartCloseTimer()
        {
            // The timer is kept only as a local; Timer_Tick gets it back from the sender.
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
                // Stopping and unsubscribing before Close makes the timer fire only once.
                timer.Stop();
                timer.Tick -= Timer_Tick;
                this.Close();
            }
        }
    }
}
