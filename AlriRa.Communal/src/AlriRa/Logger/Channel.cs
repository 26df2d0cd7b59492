/*
 * Defines a logging channel as a log4net level plus a set of appenders. It offers helpers that
 * build a size-rolling UTF-8 file appender and a shared pattern layout, and each channel converts
 * to a string key taken from its concrete type.
 */
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AlriRa.Logger
{
    public abstract class Channel
    {
        protected Channel()
        {

        }

        internal abstract Level Level { get; }

        internal abstract IEnumerable<IAppender> Appenders { get; }

        protected string GetFileName(string infix = null)
        {
            // The path is Logs under the base directory, then the file name of the app domain's
            // friendly name with "|vstolocal" removed, then ".svc" when not interactive, then the
            // infix. For example, App.exe with infix ".IPC" as a service gives
            // App.exe.svc.IPC.log.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Logs\", Path.GetFileName(AppDomain.CurrentDomain.FriendlyName).Replace("|vstolocal", null, StringComparison.OrdinalIgnoreCase) + (Environment.UserInteractive ? null : ".svc") + infix + ".log");
        }

        protected IAppender GetDefaultAppender(string infix = null)
        {
            // At 6MB the file rolls into a single backup, so each name has at most two files.
            return new RollingFileAppender
            {
                Encoding = Encoding.UTF8,
                RollingStyle = RollingFileAppender.RollingMode.Size,
                AppendToFile = true,
                StaticLogFileName = true,
                PreserveLogFileNameExtension = true,
                LockingModel = new FileAppender.ExclusiveLock(),
                MaximumFileSize = "6MB",
                MaxSizeRollBackups = 1,

                Layout = GetDefaultLayout(),
                File = GetFileName(infix)
            };
        }

        protected static ILayout GetDefaultLayout()
        {
            return new PatternLayout("[%date][%2thread][%5level]%message%newline");
        }

        /// <summary>
        /// The key depends only on the runtime type, so for example Default becomes
        /// "log4net.AlriRa.Logger.Default.logger".
        /// </summary>
        public static implicit operator string(Channel channel)
        {
            return "log4net." + channel.GetType().FullName + ".logger";
        }

        public override string ToString()
        {
            return this;
        }
    }
}
