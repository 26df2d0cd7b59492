/*
 * Starts the application and holds process-wide services. The static constructor logs the version
 * and runtime environment, moves the current directory to the executable's folder, and creates the
 * shared gateway client and UI task scheduler. Main then builds the App. Its constructor installs
 * crash handlers when no debugger is attached and starts the updater, CefSharpLoader, settings and
 * App Center. Main then loads App.xaml with the login view as the first window and runs the
 * message loop. Unhandled exceptions from the dispatcher, tasks or the app domain go through
 * Fatal, and exit hides the tray icon and logs a closing banner.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using DesktopUniversalCustomControl.CustomView.MsgDlg;
using AlriRa.Chromium;
using AlriRa.Net.Http;
using AlriRa.Teacher.Net.Http;
using AlriRa.Windows;
using AlriRa.Windows.Threading;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using static System.Environment;

namespace AlriRa.Teacher
{
    public sealed class App : Application
    {
        /// <summary>
        /// Guards InitializeComponent so App.xaml is loaded at most once per instance.
        /// </summary>
        private bool _contentLoaded;

        #region 静态成员

        /// <summary>
        /// 应用程序网关服务实例
        /// </summary>
        public static GatewayClient Gateway { get; }

        /// <summary>
        /// 获取基于 UI 线程的任务调度器
        /// </summary>
        public static TaskScheduler UIScheduler { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        static App()
        {
            string baseDirectory;
            // Runs once, on the first use of App, which is the new App() call in Main, so logging,
            // the working directory and Gateway are ready before any instance code. GetFileVersion
            // fills baseDirectory with the folder of the running executable, and the banner also
            // carries the multi-line text from GetRE.
            string fileVersion = GetFileVersion(out baseDirectory);
            AlriRa.Logger.Log<AlriRa.Logger.Default>.Info($"******************************** 程序启动 v{fileVersion} ********************************{NewLine}{GetRE()}");

            // Relative paths used later resolve against the executable's folder, not the folder
            // the process was started from.
            Directory.SetCurrentDirectory(baseDirectory);

            // The provider type is configured before the client below is constructed; keep that
            // order when moving these lines.
            AlriRa.Net.Gateways.GatewayFactory.Configure<AuthorizationProvider>();
            Gateway = new GatewayClient();

            UIScheduler = AlriRa.Windows.Threading.UIDispatcher.GetScheduler(DispatcherPriority.Send);
        }

        #endregion

        #region 构造函数

        public App()
        {
            // UI线程未捕获异常处理
            if (!Debugger.IsAttached)
            {
                // The handlers are attached only when no debugger is attached, so while debugging,
                // exceptions reach the debugger instead of triggering a restart. ExceptionObject
                // may not be an Exception, in which case Fatal receives null.
                AppDomain.CurrentDomain.UnhandledException += (sender, e) => Fatal("应用程序域中存在引发但未处理异常：", e.ExceptionObject as Exception);
                TaskScheduler.UnobservedTaskException += (sender, e) => Fatal("任务中存在引发但未处理异常：", e.Exception);
                DispatcherUnhandledException += (sender, e) => Fatal("应用程序中存在引发但未处理异常：", e.Exception);
            }

            // These run in the constructor, so they run before InitializeComponent sets StartupUri
            // and before Run opens the first window.
            UpdateManager.Launch();
            CefSharpLoader.Initialize();
            Teacher.Properties.Settings.Default.Initialize();

            #region AppCenter

            Launcher.TryStartAsync("YOUR_APPCENTER_APP_SECRET");

            #endregion

        }

        #endregion

        #region 重写方法

        /// <summary>
        /// 应用程序启动事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Both calls run before base.OnStartup, so the dialog theme is set and the start event
            // is tracked before WPF opens the StartupUri window.
            MessageDialog.InitMessageDialogTheme(Brushes.White, "#5C9DFA".ToBrush());
            // The event carries AppSettings.Environment as its only property.
            Analytics.TrackEvent("启动", new System.Collections.Generic.Dictionary<string, string> { { "Environment", AppSettings.Environment } });

            base.OnStartup(e);
        }

        /// <summary>
        /// 应用程序退出事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnExit(ExitEventArgs e)
        {
            TrayIt.Hide();

            // The two trailing line breaks leave a blank gap before the next session's start
            // banner in the log.
            AlriRa.Logger.Log<AlriRa.Logger.Default>.Info($"******************************** 程序退出 ********************************{NewLine}{NewLine}");

            base.OnExit(e);
        }

        #endregion

        #region 静态属性通知

        /// <summary>
        /// 当静态属性发生更改时触发
        /// </summary>
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;

        /// <summary>
        /// 属性通知
        /// </summary>
        /// <param name="propertyName"></param>
        private static void OnStaticPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // A null sender marks a static change; WPF bindings to static properties listen for an
            // event with this name and signature.
            StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region 私有静态方法

        /// <summary>
        /// 异常致命输出崩溃
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exception"></param>
        private static void Fatal(string message, Exception exception)
        {
            // Hides the tray icon first, then logs locally and reports to App Center Crashes with
            // the message attached, and only then asks SingletonManager to restart with code 1359
            // and reason "Crashed".
            TrayIt.Hide();
            AlriRa.Logger.Log<AlriRa.Logger.Default>.Fatal(message, exception);
            Crashes.TrackError(exception, new System.Collections.Generic.Dictionary<string, string> { { "Type", "Crashed" }, { "Message", message } });
            SingletonManager.Restart(1359, "Crashed");
        }

        /// <summary>
        /// 获得主模块文件版本号
        /// </summary>
        /// <param name="baseDirectory"></param>
        /// <returns></returns>
        private static string GetFileVersion(out string baseDirectory)
        {
            using Process process = Process.GetCurrentProcess();
            using ProcessModule module = process.MainModule;
            // Both the Process and its main module are disposed on return; FileVersion is null
            // when the executable carries no version resource.
            baseDirectory = Path.GetDirectoryName(module.FileName);
            return module.FileVersionInfo.FileVersion;
        }

        /// <summary>
        /// 获得应用程序运行环境信息
        /// </summary>
        /// <returns></returns>
        private static string GetRE()
        {
            string lineBreak = NewLine;

            var builder = new StringBuilder();
            // Builds five lines with invariant formatting: OS version, assembly description (or a
            // placeholder when absent), OS and process bitness, runtime description, and primary
            // screen bounds as "width * height", for example "1920 * 1080". The last line has no
            // trailing line break.
            var bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;

            builder.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}", OSVersion.VersionString, lineBreak);
            builder.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}", typeof(App).GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description ?? "Last Changed Rev: ****", lineBreak);
            builder.AppendFormat(CultureInfo.InvariantCulture, "{0} 位操作系统，{1} 位进程{2}", Is64BitOperatingSystem ? "64" : "32", Is64BitProcess ? "64" : "32", lineBreak);
            builder.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}", RuntimeInformation.FrameworkDescription, lineBreak);
            builder.AppendFormat(CultureInfo.InvariantCulture, "{0} * {1}", bounds.Width, bounds.Height);

            return builder.ToString();
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "5.0.2.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            this.StartupUri = new System.Uri("/Views/LoginRegister/LoginStart.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\App.xaml"
            System.Uri resourceLocater = new System.Uri("/AlriRa.Teacher;component/app.xaml", System.UriKind.Relative);
            
            #line default
            #line hidden

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        /// <summary>
        /// 应用程序入口点。
        /// </summary>
        [System.STAThreadAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "5.0.2.0")]
        public static void Main()
        {
            // WPF needs the STA thread, hence the attribute. Using App here runs its static
            // constructor, then the instance constructor. InitializeComponent must follow so
            // StartupUri and the App.xaml resources exist before Run starts the dispatcher loop,
            // which blocks until shutdown.
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }

        #endregion
    }
}
