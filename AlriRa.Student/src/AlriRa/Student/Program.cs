/*
 * Entry point whose static constructor, run before Main, enables single-instance handling and sets
 * up assembly loaders for TIM, LiteAV and CefSharp. Started with a Crashed argument, it only shows
 * an error box and returns; otherwise it obtains the App through SingletonManager.Listening,
 * initializes its resources and runs the message loop.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.Loader;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using AlriRa.Runtime.Loader;
using AlriRa.Windows;

namespace AlriRa.Student
{
    internal static class Program
    {
        static Program()
        {
            SingletonManager.Enable();
            AssemblyLoader.Create("TIM", "TIM", "ImSDK.dll");
            AssemblyLoader.Create("LiteAV", "LiteAV", "ManageLiteAV.dll");
            AssemblyLoader.Create("CefSharp", "CefSharp", "CefSharp.dll");
        }
        /// <summary>
        ///     应用程序的主入口点。
        /// </summary>
        [STAThread]
        [DebuggerHidden]
        [DebuggerNonUserCode]
        private static void Main(string[] args)
        {
            if(args.Contains("Crashed"))
            {
                R.Ensure();
                MessageBox.Show
                (
                    "程序遇到未知问题已经关闭，对此给您带来不便我们深感抱歉！",
                    R.Get("发生错误 - {0}", R.ProductKey),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
                return;
            }
            App app = SingletonManager.Listening<App>();
            app.InitializeComponent();
            app.Run();
        }
    }
}
