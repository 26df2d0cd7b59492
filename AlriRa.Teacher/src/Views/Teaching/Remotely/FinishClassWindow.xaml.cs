/*
 * Confirmation dialog for ending a lesson or leaving the live room. The caller fills its text with
 * SetData or SetWinData, shows the window, and reads IsConfirm after it closes. IsConfirm is true
 * only when the confirm button closed it.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    /// <summary>
    /// FinishClassWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FinishClassWindow : Window
    {
        /// <summary>
        /// 是否确认关闭
        /// </summary>
        public bool IsConfirm { get; private set; }
        public FinishClassWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 设置文本内容
        /// </summary>
        /// <param name="subjectName">课程名称</param>
        /// <param name="time">时间</param>
        public void SetData(string subjectName, string time)
        {
            // The subject name is shown wrapped in double quotes, so "Math" appears as "\"Math\"".
            subjectTxt.Text = "\"" + subjectName + "\"";
            // A non-empty time means the lesson is running, so the dialog asks whether to end it;
            // a null or empty time asks about leaving instead.
            if (!string.IsNullOrEmpty(time))
            {
                timeTxt.Text = "已经上课" + time;
                closeTxt.Text = @"请问您是否要结束当前课时？";
            }
            else
            {
                timeTxt.Text = "还未开始上课";
                closeTxt.Text = "是否退出直播间？";
            }
        }
        /// <summary>
        /// Sets title, subject and message directly and leaves timeTxt as it was.
        /// </summary>
        public void SetWinData(string title, string subjectName, string text)
        {
            txtTitle.Text = title;
            subjectTxt.Text = "\"" + subjectName + "\"";
            closeTxt.Text = text;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The cancel path sets IsConfirm false explicitly, so the caller sees false.
            this.IsConfirm = false;
            Close();
        }
        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            this.IsConfirm = true;
            Close();
        }
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception)
            {

            }
        }
    }
}
