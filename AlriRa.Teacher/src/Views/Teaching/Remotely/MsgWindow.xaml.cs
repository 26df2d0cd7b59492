/*
 * Shows a small draggable message window in one of several layouts, chosen by MsgType in the
 * constructor. Network, device and warning messages close by themselves after 3 s through a
 * DispatcherTimer. Info and microphone-close prompts stay open until a button is clicked. The
 * confirm button sets IsOk to true and the other button sets it to false, so callers can read IsOk
 * once the window has closed.
 */
using AlriRa.Teacher.Models.RemoteLive;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    /// <summary>
    /// MsgWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MsgWindow : Window
    {
        /// <summary>
        /// Stays at its default false when the timer closes the window, so only ConfirmBtn_Click
        /// produces true.
        /// </summary>
        internal bool IsOk;

        /// <summary>
        /// Shows no panel, because no section is made visible here.
        /// </summary>
        public MsgWindow()
        {
            InitializeComponent();
        }

        public MsgWindow(MsgType type, string message)
        {
            InitializeComponent();

            // Each case reveals one section; any type not listed leaves every section hidden, and
            // message is not shown.
            switch (type)
			{
                case MsgType.NetWorkError:
                    this.NetworkSp.Visibility = Visibility.Visible;
                    StartCloseTimer();
                    break;
                case MsgType.DeviceError:
                    this.DeviceSp.Visibility = Visibility.Visible;
                    this.DeviceTxt.Text = message;
                    StartCloseTimer();
                    break;
                case MsgType.Warn:
                    this.WarnSP.Visibility = Visibility.Visible;
                    this.WarnTxt.Text = message;
                    StartCloseTimer();
                    break;
                case MsgType.Info:
                    this.InfoGd.Visibility = Visibility.Visible;
                    this.InfoTxt.Visibility = Visibility.Visible;
                    this.InfoTxt.Text = message;
                    break;
                // Builds a three-part prompt asking whether to close a microphone, with message
                // shown in quotes as the member's name.
                case MsgType.CloseMic:
                    this.InfoGd.Visibility = Visibility.Visible;
                    this.txt.Visibility = Visibility.Visible;
                    this.txt1.Text = "是否要关闭";
                    this.txt2.Text = $"\"{message}\"";
                    this.txt3.Text = $"的麦克风";
                    break;
                default:
                    break;
			}
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.IsOk = false;
            this.Close();
        }

        private void StartCloseTimer()
        {
            // Each call creates a new timer and no reference is kept, so Timer_Tick reaches the
            // timer through sender.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(3);
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (sender is DispatcherTimer timer)
            {
                timer.Stop();
                // Removing the handler works because delegates compare equal by target and method,
                // so the timer fires once and then releases this window.
                timer.Tick -= new EventHandler(Timer_Tick);
                this.Close();
            }
        }

        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            this.IsOk = true;

            this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is not pressed, and the window then simply
                // stays where it is.
                this.DragMove();
            }
            catch
            {
            }
        }
    }
}
