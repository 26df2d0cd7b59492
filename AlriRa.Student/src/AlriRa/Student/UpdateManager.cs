using System.Diagnostics;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AlriRa.Student.Models;
using AlriRa.Student.Net.Http;
using AlriRa.Logger;

namespace AlriRa.Student
{
    /// <summary>
    /// 表示程序版本更新管理器，提供静态方法进行更新管理。
    /// </summary>
    public static class UpdateManager
    {
        /// <summary>
        /// 异步获取最新版本的相关信息。
        /// </summary>
        public static async Task<VersionInfo> GetVersionInfoAsync()
        {
            try
            {
                // The request is abandoned after 4096 ms; a timeout or a network failure throws
                // and is logged, and null is returned, as it also is when the result reports
                // failure.
                using var http = new HttpClient { Timeout = System.TimeSpan.FromMilliseconds(4096) };
                var result = await http.GetAsync<RequestResult<VersionInfo>>(URLs.SSO.QueryLatestVersion).ConfigureAwait(false);
                if (result)
                {
                    return result.Data;
                }
                Log<Default>.Info($"手动检查更新时发生错误：{result}");
            }
            catch (System.Exception e)
            {
                Log<Default>.Warn("手动检查更新时产生异常：", e);
            }
            return null;
        }
        /// <summary>
        /// 判断指定的版本信息是否为最新的版本。
        /// </summary>
        /// <param name="versionInfo">一个版本信息对象。</param>
        /// <returns>如果是最新版本则返回真值，否则返回假值。</returns>
        public static bool IsLatest(this VersionInfo versionInfo)
        {
            return versionInfo is not null && versionInfo.Revision > GetRevision();
        }
        /// <summary>
        /// 获取当前客户端的修订号。
        /// </summary>
        /// <returns>成功则为客户端的修订号，否则为 -1。</returns>
        public static int GetRevision()
        {
            var version = GetFileVersionInfo();
            return version is null ? -1 : version.FilePrivatePart;
        }
        /// <summary>
        /// 获取当前客户端的版本号。
        /// </summary>
        /// <returns>成功则为客户端的版本号，否则为与 Windows 兼容的初始化版本号。</returns>
        public static string GetVersion()
        {
            var version = GetFileVersionInfo();
            return version is null ? "1.0.0.0" : version.FileVersion;
        }
        /// <summary>
        /// 启动更新检查。
        /// </summary>
        public static void Launch()
        {
            if (!Debugger.IsAttached && !AppSettings.IsDevelopment) Start();
        }
        /// <summary>
        /// 启动更新检查，此方法不检查程序是否处于调试状态。
        /// </summary>
        public static void Start()
        {
            try
            {
                string startupPath = System.AppDomain.CurrentDomain.BaseDirectory;
                using var process = Process.Start(new ProcessStartInfo
                {
                    FileName = System.IO.Path.Combine(startupPath, "AlriRa.Updater.exe"),
                    Verb = "runas",
                    ErrorDialog = true,
                    UseShellExecute = true,
                    WorkingDirectory = startupPath,
                });
                // The runas verb with shell execute asks for elevation, and a declined prompt
                // throws and is logged. The calling thread blocks until the updater exits; a null
                // from Process.Start skips the wait.
                process?.WaitForExit();
            }
            catch (System.Exception e)
            {
                Log<Default>.Warn("启动检查更新时产生异常：", e);
            }
        }
        private static FileVersionInfo GetFileVersionInfo()
        {
            using var process = Process.GetCurrentProcess();
            using var module = process.MainModule;
            // The pattern is case-sensitive and unanchored, so any module name containing one of
            // the four names matches.
            if (module is not null && Regex.IsMatch(module.ModuleName, @"(?:AlriRa|LiveClasses)\.(?:Teacher|Student)\.exe"))
            {
                return module.FileVersionInfo;
            }
            return null;
        }
    }
}
