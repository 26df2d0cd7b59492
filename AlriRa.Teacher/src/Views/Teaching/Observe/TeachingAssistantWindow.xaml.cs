/*
 * Hosts an assistant's view of a lesson and hands most decisions to a TeachingAssistantViewModel
 * taken from DataContext. Once loaded, the window fetches its tool-panel storyboards and passes
 * itself and the lesson to the view model. Two class-wide routed commands forward mute requests to
 * that view model, and closing is allowed only when the view model's CloseWindow agrees. The
 * window also registers itself with the embedded browser so page script can report player errors,
 * and it can run scripts in that browser from any thread.
 */
using CefSharp;
using AlriRa.Teacher.ViewModels.RemoteLive;
using AlriRa.Windows;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Forms = System.Windows.Forms;

namespace AlriRa.Teacher.Views.Teaching.Observe
{
    /// <summary>
    /// TeachingAssistantWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TeachingAssistantWindow : TeachingWindow, IPreventable
    {
        string IPreventable.Reason => "已有助教教室在运行中，请关闭当前教室后重试...";
        public TeachingAssistantWindow(Models.Teaching.LessonInfo lessonInfo) : base(lessonInfo)
        {
            this.InitializeComponent();
            this.Loaded += (sender, e) =>
            {
                // The storyboards are looked up here, after loading, so they stay null until then;
                // the mouse handlers below tolerate that with null-conditional calls.
                this.sb_ShowTools = FindResource("Sb_ShowTools") as Storyboard;
                this.sb_HideTools = FindResource("Sb_HideTools") as Storyboard;
                (this.DataContext as TeachingAssistantViewModel)?.Loaded(this, this.LessonInfo);
            };
        }

        public static readonly System.Windows.Input.RoutedCommand MuteRouted = new System.Windows.Input.RoutedCommand("MuteRouted", typeof(TeachingAssistantWindow));
        public static readonly System.Windows.Input.RoutedCommand MsgMuteRouted = new System.Windows.Input.RoutedCommand("MsgMuteRouted", typeof(TeachingAssistantWindow));
        static TeachingAssistantWindow()
        {
            // Registered once in the static constructor, so every window instance gets both
            // bindings, and CanExecute lets them always run.
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(TeachingAssistantWindow), new System.Windows.Input.CommandBinding(MuteRouted, OnExecuted, CanExecute));
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(TeachingAssistantWindow), new System.Windows.Input.CommandBinding(MsgMuteRouted, OnExecuted, CanExecute));
        }

        private static void OnExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (e.Command == MuteRouted)
            {
                ((sender as TeachingAssistantWindow)?.
                    DataContext as TeachingAssistantViewModel)?.MuteMember(e.Parameter.ToString());
            }
            else if (e.Command == MsgMuteRouted)
            {
                ((sender as TeachingAssistantWindow)?.
                    DataContext as TeachingAssistantViewModel)?.MuteMsgMember(e.Parameter.ToString());
            }
        }
        private static void CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            var vm = this.DataContext as TeachingAssistantViewModel;
            // With a view model present, only its CloseWindow result decides the close and
            // base.OnClosing is not called; base handling runs only when there is no view model.
            if (vm != null)
            {
                if (e != null)
                {
                    e.Cancel = !vm.CloseWindow();
                }
            }
            else
            {
                base.OnClosing(e);
            }
        }
        #region 增强 (互动大班课滚动显示个人信息！)

        // 播放器状态回调
        public void onError(object detail)
        {
            // Invoke moves the update onto the window's thread before the view model's IsShowLive
            // is cleared.
            base.Dispatcher.Invoke(() =>
            {
                var vm = this.DataContext as TeachingAssistantViewModel;
                if (vm != null)
                {
                    vm.IsShowLive = false;
                }
            });
        }
        public void onPlaying(long ts)
        {
        }
        public override void OnApplyTemplate()
        {
            // 重新注入boundObject!!!（覆盖主UI的！
            this.chromium.RegisterAsyncJsObject("boundObject", this, true);

            base.OnApplyTemplate();
        }

        public void ExecuteScriptAsyncWhenPageLoaded(string script)
        {
            if (base.Dispatcher.CheckAccess())
            {
                chromium?.ExecuteScriptAsyncWhenPageLoaded(script, true);
            }
            else
            {
                // Off the UI thread, the same method is queued with the script through
                // App.UIScheduler instead of touching the browser directly.
                Task.Factory.StartNew(ExecuteScriptAsyncWhenPageLoaded, script, App.UIScheduler);
            }
        }
        #endregion


        private Storyboard sb_ShowTools = null;
        private Storyboard sb_HideTools = null;
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Pausing the opposite storyboard first keeps the show and hide animations from
            // running at once.
            this.sb_HideTools?.Pause();
            this.sb_ShowTools?.Begin();
        }
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            this.sb_ShowTools?.Pause();
            this.sb_HideTools?.Begin();
        }
    }
}
