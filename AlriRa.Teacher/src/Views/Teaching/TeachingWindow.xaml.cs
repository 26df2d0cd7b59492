/*
 * Hosts a lesson in a resizable window titled after that lesson, which maximizes itself once when
 * it first loads. Restore maximizes, shows and activates the window again, then calls
 * SwitchToThisWindow, so it can be used on a hidden or minimized window.
 */
using AlriRa.Teacher.Models.Messages;
using AlriRa.Teacher.Models.Teaching;
using AlriRa.Teacher.Models.Upload;
using AlriRa.Teacher.Services;
using AlriRa.Teacher.Services.Upload;
using AlriRa.Teacher.Windows;
using AlriRa.Teacher.Windows.Messages;
using AlriRa.Windows;
using AlriRa.Windows.Sketchpad;
using PInvoke;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace AlriRa.Teacher.Views.Teaching
{
    public class TeachingWindow : ChromeWindow
    {
        public LessonInfo LessonInfo { get; }

        /// <summary>
        /// 为 XAML 设计器创建一个新实例。
        /// </summary>
        [Obsolete("仅供 XAML 设计器使用。", true)]
        public TeachingWindow() { }

        /// <summary>
        /// 初始化 <see cref="TeachingWindow"/> 类的新实例。
        /// </summary>
        public TeachingWindow(LessonInfo lessonInfo)
        {
            // A null lesson is rejected here, so LessonInfo is never null once this constructor
            // returns.
            LessonInfo = lessonInfo ?? throw new ArgumentNullException(nameof(lessonInfo));
            this.Icon = BitmapFrame.Create(new Uri("pack://application:,,,/AlriRa.Themes.Default;component/Images/直播/直播.png", UriKind.Absolute));
            // Falls back to a fixed title when LessonName is null or empty.
            this.Title = !string.IsNullOrEmpty(lessonInfo.LessonName) ? lessonInfo.LessonName : "授课 - 云课堂";
            this.ResizeMode = ResizeMode.CanResize;
            Loaded += TeachingWindow_Loaded;
        }

        private void TeachingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first means only the first Loaded event maximizes the window, not any
            // later reload.
            Loaded -= TeachingWindow_Loaded;
            WindowState = WindowState.Maximized;
        }

        internal void Restore()
        {
            this.WindowState = WindowState.Maximized;
            this.Show();
            this.Activate();
            this.SwitchToThisWindow();
        }
    }
}
