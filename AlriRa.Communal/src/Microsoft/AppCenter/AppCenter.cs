/*
 * Starts App Center analytics and crash reporting only when a WMI management scope on the local
 * machine can be connected; otherwise every call here does nothing. The static constructor sets
 * IsSupported once. TryStartAsync attaches the program's log file to crash reports and sets user
 * and country before Start. Crashed writes a CrashedException to error log files through
 * ErrorLogHelper.
 */
using System;
using System.Globalization;
using System.IO;
using System.Management;
using System.Runtime.Serialization;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Crashes.Utils;
using AlriRa.Logger;

namespace Microsoft.AppCenter
{
    public static class Launcher
    {
        public static bool IsSupported { get; }

        static Launcher()
        {
            try
            {
                ManagementScope scope = new ManagementScope();
                scope.Connect();
                IsSupported = scope.IsConnected;
            }
            catch (Exception ex)
            {
                // A failed connect is logged here and leaves IsSupported at its default false.
                Log<Default>.Warn("启动异常诊断器时产生异常：", ex);
            }
        }

        public static void TryStartAsync(string appSecret, string userID = null)
        {
            if (IsSupported)
            {
                // The callback ignores the report passed in and reads the whole log file each time
                // it runs.
                Crashes.Crashes.GetErrorAttachments = x => new ErrorAttachmentLog[]
                {
                    ErrorAttachmentLog.AttachmentWithBinary(Log<Default>.ReadAllBytes(), Path.GetFileName(Log<Default>.FileName), "text/x-log")
                };
                AppCenter.SetUserId(userID);
                AppCenter.SetCountryCode(RegionInfo.CurrentRegion.TwoLetterISORegionName);
                AppCenter.Start(appSecret, typeof(Analytics.Analytics), typeof(Crashes.Crashes));
            }
        }

        public static void Crashed(CrashedException exception)
        {
            if (IsSupported)
            {
                ErrorLogHelper.SaveErrorLogFiles(exception, ErrorLogHelper.CreateErrorLog(exception));
            }
        }
    }

    [Serializable]
    public sealed class CrashedException : Exception
    {
        public CrashedException(string message, Exception innerException) : base(message, innerException) { }

        private CrashedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
