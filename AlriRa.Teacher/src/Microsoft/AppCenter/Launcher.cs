/*
 * Starts App Center analytics and crash reporting on a background task, but only after a WMI query
 * of Win32_ComputerSystem returns at least one instance. If the query throws, the exception is
 * logged as a warning and treated as unsupported.
 */
using System;
using System.Globalization;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Microsoft.AppCenter
{
    public static class Launcher
    {
        public static void TryStartAsync(string appSecret)
        {
            // Returns without waiting, and the started task is not kept, so the caller never sees
            // its outcome.
            Task.Factory.StartNew(() => TryStart(appSecret));
        }
        private static void TryStart(string appSecret)
        {
            // Busy-spins briefly on the task thread instead of sleeping.
            Thread.SpinWait(128); // Delay

            if (IsSupported())
            {
                AppCenter.SetCountryCode(RegionInfo.CurrentRegion.TwoLetterISORegionName);
                AppCenter.Start(appSecret, typeof(Analytics), typeof(Crashes));
            }
        }

        public static bool IsSupported()
        {
            try
            {
                using (ManagementClass mc = new ManagementClass("Win32_ComputerSystem"))
                using (ManagementObjectCollection.ManagementObjectEnumerator e = mc.GetInstances().GetEnumerator())
                {
                    return e.MoveNext();
                }
            }
            catch (Exception ex)
            {
                AlriRa.Logger.Log<AlriRa.Logger.Default>.Warn("启动异常诊断器时产生异常：", ex);

                return false;
            }
        }
    }
}
