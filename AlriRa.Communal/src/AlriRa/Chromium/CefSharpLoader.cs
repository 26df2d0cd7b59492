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
                var settings = new CefSettings { CachePath = CachePath };
                settings.RegisterScheme(new CefCustomScheme { SchemeName = "pack", SchemeHandlerFactory = new PackSchemeHandlerFactory() });
                Cef.Initialize(settings);
            }
        }

        /// <summary>
        /// Serves the application's pack://application:,,,/ resources (such as its local pages) to
        /// the browser; the query string is left to the page.
        /// </summary>
        private sealed class PackSchemeHandlerFactory : ISchemeHandlerFactory
        {
            public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
            {
                var info = System.Windows.Application.GetResourceStream(new Uri(request.Url.Split('?')[0]));
                return ResourceHandler.FromStream(info.Stream, info.ContentType);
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
