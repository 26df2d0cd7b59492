using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using DesktopUniversalCustomControl.CustomView.MsgDlg;
using AlriRa.Chromium;
using AlriRa.Net.Gateways;
using AlriRa.Student.Properties;
using AlriRa.Windows;
using AlriRa.Windows.Threading;

namespace AlriRa.Student
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 获取基于 UI 线程的任务调度器
        /// </summary>
        public static TaskScheduler UIScheduler { get; }

        static App()
        {
            AlriRa.Logger.Log<AlriRa.Logger.Default>.Info($"******************************** 程序启动 v{UpdateManager.GetVersion()} ********************************");
            // Relative paths (the speaker test sound, the log) resolve against the executable's
            // folder rather than the launch folder.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            // One provider per process: every gateway call carries its token and reports a
            // refused one to it.
            GatewayFactory.Configure<AuthorizationProvider>();
            UIScheduler = UIDispatcher.GetScheduler(DispatcherPriority.Send);
        }

        public App()
        {
            // UI线程未捕获异常处理
            if (!Debugger.IsAttached)
            {
                AppDomain.CurrentDomain.UnhandledException += (sender, e) => Fatal("应用程序域中存在引发但未处理异常：", e.ExceptionObject as Exception);
                TaskScheduler.UnobservedTaskException += (sender, e) => Fatal("任务中存在引发但未处理异常：", e.Exception);
                DispatcherUnhandledException += (sender, e) => Fatal("应用程序中存在引发但未处理异常：", e.Exception);
            }

            R.Ensure();
            UpdateManager.Launch();
            CefSharpLoader.Initialize();
            Settings.Default.Initialize();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            MessageDialog.InitMessageDialogTheme(Brushes.White, "#5C9DFA".ToBrush());
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Hiding the tray icon on exit keeps a dead icon from lingering in the notification
            // area.
            TrayIt.Hide();
            AlriRa.Logger.Log<AlriRa.Logger.Default>.Info("******************************** 程序退出 ********************************");
            base.OnExit(e);
        }

        /// <summary>
        /// 异常致命输出崩溃：记录后以 "Crashed" 重启，新进程只显示致歉对话框。
        /// </summary>
        private static void Fatal(string message, Exception exception)
        {
            TrayIt.Hide();
            AlriRa.Logger.Log<AlriRa.Logger.Default>.Fatal(message, exception);
            SingletonManager.Restart(1359, "Crashed");
        }
    }
}
