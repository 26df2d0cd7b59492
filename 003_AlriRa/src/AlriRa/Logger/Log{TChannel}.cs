/*
 * Gives each channel type its own log4net logger in a private repository, with static methods that
 * write at each level. The static constructor runs once per closed TChannel type: it creates a
 * repository under a fresh GUID name, strips the root's default appenders, and attaches the
 * channel's own appenders at the channel's level. The Info, Warn and Error overloads that take an
 * exception also report it to App Center Crashes, and Fatal with an exception hands a
 * CrashedException to Launcher.Crashed. ReadAllBytes returns the contents of the file written by
 * the Default channel.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository.Hierarchy;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;

namespace AlriRa.Logger
{
    public class Log<TChannel> where TChannel : Channel, new()
    {
        /// <summary>
        /// Shared by every call for this TChannel and assigned only in the static constructor.
        /// </summary>
        private static readonly ILog logger;

        /// <summary>
        /// These flags reflect the level taken from channel.Level in the static constructor, so
        /// callers can check them before building an expensive message.
        /// </summary>
        public static bool IsInfoEnabled => logger.IsInfoEnabled;

        public static bool IsWarnEnabled => logger.IsWarnEnabled;

        public static bool IsErrorEnabled => logger.IsErrorEnabled;

        public static bool IsFatalEnabled => logger.IsFatalEnabled;

        public static bool IsDebugEnabled => logger.IsDebugEnabled;

        /// <summary>
        /// Holds the path of the last FileAppender among the channel's appenders, and stays null
        /// when none of them is a FileAppender.
        /// </summary>
        public static string FileName { get; }

        static Log()
        {
            var channel = new TChannel();

            // A GUID name makes each repository unique, so channels never share loggers or
            // appenders even when their logger names match.
            var repository = LogManager.CreateRepository(Guid.NewGuid().ToString());
            // BasicConfigurator gives the root a default console appender, which is removed below
            // so that only the channel's appenders write.
            BasicConfigurator.Configure(repository);
            logger = LogManager.GetLogger(repository.Name, channel);

            if (repository is Hierarchy hierarchy)
            {
                // Without this, channel messages would also flow up to the root's console
                // appender.
                hierarchy.Root.RemoveAllAppenders();

                if (hierarchy.GetLogger(channel) is log4net.Repository.Hierarchy.Logger log)
                {
                    foreach (var appender in channel.Appenders)
                    {
                        // The level is assigned only when the channel has at least one appender.
                        log.Level = channel.Level;
                        log.AddAppender(appender);

                        if (appender is log4net.Core.IOptionHandler handler)
                        {
                            // Appenders built in code need ActivateOptions before they write; for
                            // a FileAppender this is what opens the file.
                            handler.ActivateOptions();
                        }

                        if (appender is FileAppender file)
                        {
                            // If the channel has two file appenders, the second one's path
                            // overwrites the first here.
                            FileName = file.File;
                        }
                    }
                }
            }
        }

        public static void Head<T>(object message)
        {
            Info($"******************************** {message} ********************************");

            // The revision comes from the InformationalVersion of T's assembly, and its line is
            // left out when that value is null, empty or whitespace.
            var revision = GetRevision<T>();
            if (!string.IsNullOrWhiteSpace(revision))
            {
                Info($"代码版本：{revision}");
            }
        }

        public static string GetRevision<T>()
        {
            return GetRevision(typeof(T));
        }

        public static string GetRevision(Type type)
        {
            // Returns null for a null type, or when the assembly carries no
            // AssemblyInformationalVersionAttribute.
            return type?.Assembly.GetCustomAttribute<System.Reflection.AssemblyInformationalVersionAttribute>()?.InformationalVersion;
        }

        public static void Info(object message)
        {
            logger.Info(message);
        }

        public static void Info(object message, Exception exception)
        {
            logger.Info(message, exception);
            // Only the overloads that take an exception report to App Center; the message-only
            // overload just logs.
            Track(message, exception);
        }

        public static void InfoFormat(string format, params object[] args)
        {
            // The invariant culture keeps output independent of the user's locale, so formatting
            // 1.5 into {0} always writes "1.5" and never "1,5".
            logger.Info(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            logger.Info(string.Format(provider, format, args));
        }

        public static void Warn(object message)
        {
            logger.Warn(message);
        }

        public static void Warn(object message, Exception exception)
        {
            logger.Warn(message, exception);
            Track(message, exception);
        }

        public static void WarnFormat(string format, params object[] args)
        {
            logger.Warn(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            logger.Warn(string.Format(provider, format, args));
        }

        public static void Error(object message)
        {
            logger.Error(message);
        }

        public static void Error(object message, Exception exception)
        {
            logger.Error(message, exception);
            Track(message, exception);
        }

        public static void ErrorFormat(string format, params object[] args)
        {
            logger.Error(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            logger.Error(string.Format(provider, format, args));
        }

        /// <summary>
        /// Passing true makes any call a compile error, so fatal logging has to go through the
        /// exception overload, which also reports the crash.
        /// </summary>
        [Obsolete("Use Fatal(object message, Exception exception) overload.", true)]
        public static void Fatal(object message)
        {
            logger.Fatal(message);
        }

        public static void Fatal(object message, Exception exception)
        {
            logger.Fatal(message, exception);
            // The entry is logged before control passes to Launcher.Crashed; when message is null,
            // the CrashedException gets null text.
            Launcher.Crashed(new CrashedException(message?.ToString(), exception));
        }

        [Obsolete("Use Fatal(object message, Exception exception) overload.", true)]
        public static void FatalFormat(string format, params object[] args)
        {
            logger.Fatal(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        [Obsolete("Use Fatal(object message, Exception exception) overload.", true)]
        public static void FatalFormat(IFormatProvider provider, string format, params object[] args)
        {
            logger.Fatal(string.Format(provider, format, args));
        }

        /// <summary>
        /// The compiler removes calls to this method, including evaluation of their arguments,
        /// unless DEBUG is defined in the calling code.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Debug(object message)
        {
            logger.Debug(message);
        }

        [Conditional("DEBUG")]
        public static void Debug(object message, Exception exception)
        {
            logger.Debug(message, exception);
        }

        [Conditional("DEBUG")]
        public static void DebugFormat(string format, params object[] args)
        {
            logger.Debug(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        [Conditional("DEBUG")]
        public static void DebugFormat(IFormatProvider provider, string format, params object[] args)
        {
            logger.Debug(string.Format(provider, format, args));
        }

        public static byte[] ReadAllBytes()
        {
            // This reads the Default channel's file whatever TChannel is. FileShare.ReadWrite lets
            // the open succeed while the appender still holds the file for writing.
            using (var stream = new FileStream(Log<Default>.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, bufferSize: 4096, FileOptions.SequentialScan))
            {
                var offset = 0;
                // The length is captured once at open, so bytes appended after this point are not
                // read.
                var remaining = (int)stream.Length;
                var data = new byte[remaining];

                while (remaining > 0)
                {
                    // Read may return fewer bytes than asked for, so the loop advances offset
                    // until remaining reaches zero; for example, 10000 bytes could arrive as 4096,
                    // 4096 and 1808.
                    var count = stream.Read(data, offset, remaining);
                    if (count == 0)
                    {
                        // A zero count means the file ended before the captured length, for
                        // example because it was truncated during the read.
                        throw new EndOfStreamException();
                    }

                    offset += count;
                    remaining -= count;
                }

                return data;
            }
        }

        /// <summary>
        /// CallerMemberName fills level with the calling method's name, so a call from Warn reports
        /// "Warn". The exception is sent as a handled error tagged with the level, the channel type
        /// name and the message text.
        /// </summary>
        private static void Track(object message, Exception exception, [CallerMemberName]string level = default)
        {
            Crashes.TrackError(exception, new System.Collections.Generic.Dictionary<string, string>
            {
                { "Level", level },
                { "Channel", typeof(TChannel).ToString() },
                { "Message", message?.ToString() },
            });
        }
    }
}
