/*
 * Modal-style message window that shows the given text and records through IsConfirm which button
 * closed it. IsConfirm is true only after the confirm button and false otherwise, including when
 * the window closes another way, so the caller reads it once the window has closed.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    /// <summary>
    /// ErrorView.xaml 的交互逻辑
    /// </summary>
    public partial class ErrorView : Window
    {
        /// <summary>
        /// 是否点击了确认
        /// </summary>
        public bool IsConfirm { get; private set; }

        /// <summary>
        /// 初始化 <see cref="ErrorView"/> 类的新实例。
        /// </summary>
        /// <param name="message">The message.</param>
        public ErrorView(string message)
        {
            InitializeComponent();
            this.InfoTxt.Text = message;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.IsConfirm = false;
            this.Close();
        }

        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            this.IsConfirm = true;
            this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Any exception from DragMove, such as a released button, is swallowed.
                this.DragMove();
            }
            catch (Exception) { }
        }
    }
}
