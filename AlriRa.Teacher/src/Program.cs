/*
 * The static constructor registers three assembly loaders and a certificate check before Main
 * runs. Main then builds the App, holds a SingletonManager until exit, and either reports a prior
 * crash or runs the application.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Windows;
using AlriRa.Runtime.Loader;
using AlriRa.Teacher.Communal;
using AlriRa.Teacher.Properties;
using AlriRa.Windows;

namespace AlriRa.Teacher
{
    internal static class Program
    {
        static Program()
        {
            AssemblyLoader.Create("TIM", "TIM", "ImSDK.dll", false);
            AssemblyLoader.Create("LiteAV", "LiteAV", "ManageLiteAV.dll", false);
            AssemblyLoader.Create("CefSharp", "CefSharp", "CefSharp.dll", false);

            // Accepts a server certificate only when the errors value is SslPolicyErrors.None, so
            // any chain, name or availability error fails the connection.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback((_, _, _, errors) => errors == SslPolicyErrors.None);
        }
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        [DebuggerHidden]
        [DebuggerNonUserCode]
        private static void Main(string[] args)
        {
            App app = new App();

            using SingletonManager singleton = new SingletonManager();

            // Passing "Crashed" shows the apology box and returns before InitializeComponent, so
            // the app never runs.
            if (args.Contains("Crashed"))
            {
                MessageBox.Show("程序遇到未知问题已经关闭，对此给您带来不便我们深感抱歉！", "发生错误 - 云课堂", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            app.InitializeComponent();
            app.Run();
        }
    }
}
