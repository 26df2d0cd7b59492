/*
 * Checks for and launches application updates. GetVersionInfoAsync fetches the latest version
 * record from the SSO endpoint and returns null on any failure. IsLatest compares that record's
 * Revision with the running executable's revision, which GetRevision reads from the main module's
 * file version through GetFileVersionInfo. Launch and Start run the separate updater executable
 * from the application directory with elevation and block until it exits.
 */
using AlriRa.Net.Http;
using AlriRa.Logger;
using AlriRa.Teacher.Models;
using AlriRa.Teacher.Net.Http;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace AlriRa.Teacher
{
    /// <summary>
    /// 自动更新管理类
    /// </summary>
    public static class UpdateManager
    {
        /// <summary>
        /// 异步获取版本信息。
        /// </summary>
        /// <returns>更新版本信息。</returns>
        public static async Task<VersionInfo> GetVersionInfoAsync()
        {
            try
            {
                // The client is disposed when the method returns, and the 4096 ms timeout stops a
                // slow endpoint from stalling the check.
                using var httpClient = new HttpClient { Timeout = TimeSpan.FromMilliseconds(4096) };
                var result = await httpClient.GetAsync<RequestResult<VersionInfo>>(URLs.SSO.QueryLatestVersion).ConfigureAwait(false);
                // RequestResult converts to bool here; when it is false, the result itself is
                // logged and control falls through to return null.
                if (result)
                {
                    return result.Data;
                }

                Log.Info(string.Format("手动检查更新时发生错误：{0}", result));
            }
            catch (Exception ex)
            {
                Log.Warn("手动检查更新时产生异常：", ex);
            }

            // Reached after a failed response or an exception, so callers must handle null.
            return null;
        }

        /// <summary>
        /// 是否是最新版本。
        /// </summary>
        /// <param name="versionInfo">版本信息。</param>
        /// <returns>返回 <c>true</c> 表示是最新版本，否则不是。</returns>
        public static bool IsLatest(this VersionInfo versionInfo)
        {
            // True only when versionInfo is non-null and its Revision exceeds the running one:
            // remote 12 against local 10 gives true. When the local revision is -1, any
            // non-negative remote revision gives true.
            return versionInfo != null && versionInfo.Revision > GetRevision();
        }

        /// <summary>
        /// 获取当前程序修订号。
        /// </summary>
        /// <returns>修订号。</returns>
        public static int GetRevision()
        {
            var info = GetFileVersionInfo();
            if (info == null)
            {
                return -1;
            }

            return info.FilePrivatePart;
        }

        public static string GetVersion()
        {
            var info = GetFileVersionInfo();
            if (info == null)
            {
                return "1.0.0.0";
            }

            return info.FileVersion;
        }

        /// <summary>
        /// 启动检查更新程序。
        /// </summary>
        public static void Launch()
        {
            if (!Debugger.IsAttached && !AppSettings.IsDevelopment)
            {
                Start();
            }
        }

        /// <summary>
        /// 执行更新检查程序
        /// </summary>
        public static void Start()
        {
            try
            {
                var appDir = AppDomain.CurrentDomain.BaseDirectory;
                var startInfo = new ProcessStartInfo
                {
                    FileName = Path.Combine(appDir, "AlriRa.Updater.exe"),
                    Verb = "runas",
                    ErrorDialog = true,
                    UseShellExecute = true,
                    WorkingDirectory = appDir,
                };

                using var process = Process.Start(startInfo);
                // Blocks the caller until the updater exits. Process.Start can return null with
                // shell execute, hence the null-conditional call.
                process?.WaitForExit();
            }
            catch (Exception ex)
            {
                Log.Warn("启动检查更新时产生异常：", ex);
            }
        }

        static FileVersionInfo GetFileVersionInfo()
        {
            using var process = Process.GetCurrentProcess();
            if (process != null)
            {
                using var module = process.MainModule;
                // Only the Teacher or Student executables yield version info, so under any other
                // host this returns null and callers fall back to -1 or 1.0.0.0. The pattern is
                // unanchored, so it can match anywhere in the module name.
                if (module != null && Regex.IsMatch(module.ModuleName, @"AlriRa\.(?:Teacher|Student)\.exe"))
                {
                    return module.FileVersionInfo;
                }
            }
            return null;
        }
    }
}
