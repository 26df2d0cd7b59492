using System;
using System.IO;
using System.Linq;
using AlriRa.Logger;
using CefSharp;

namespace AlriRa.Chromium
{
    /// <summary>
    /// Starts the embedded browser once per process and manages its disk cache, kept under the
    /// user's local application data, in a folder named after the program.
    /// </summary>
    public static class CefSharpLoader
    {
        public static string CachePath { get; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName),
            "Cache");

        public static void Initialize()
        {
            if (!Cef.IsInitialized)
            {
                Cef.Initialize(new CefSettings { CachePath = CachePath });
            }
        }

        /// <summary>
        /// The cache size in bytes; 0 when there is none.
        /// </summary>
        public static long GetCacheSize()
        {
            try
            {
                return Directory.Exists(CachePath)
                    ? new DirectoryInfo(CachePath).EnumerateFiles("*", SearchOption.AllDirectories).Sum(file => file.Length)
                    : 0L;
            }
            catch (Exception ex)
            {
                Log<Default>.Warn("计算浏览器缓存大小时产生异常：", ex);
                return 0L;
            }
        }

        /// <summary>
        /// Deletes the cached files; files the browser holds open stay.
        /// </summary>
        public static void CleanCache()
        {
            if (!Directory.Exists(CachePath))
            {
                return;
            }
            foreach (FileInfo file in new DirectoryInfo(CachePath).EnumerateFiles("*", SearchOption.AllDirectories))
            {
                try
                {
                    file.Delete();
                }
                catch (Exception ex)
                {
                    Log<Default>.Info($"删除浏览器缓存文件“{file.FullName}”时产生异常：", ex);
                }
            }
        }
    }
}
