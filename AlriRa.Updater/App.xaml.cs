/*
 * Updates a client program that started this process. The updater reads the client's details from
 * its parent process and asks a version service whether a newer release exists. If one does, it
 * kills the client. A release with a download location is installed by running a downloaded
 * installer. Otherwise the listed files are downloaded into a scratch folder, swapped into the
 * base directory with rollback on failure, and followed by a change list. The client is then
 * restarted. Most failures end in Terminate, which logs and exits the whole process, so code after
 * such a call normally never runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using AlriRa.Net.Http;
using AlriRa.Windows.Threading;
using AlriRa.Diagnostics;
using AlriRa.Updater.Models;

using Log = AlriRa.Logger.Log<AlriRa.Logger.Default>;

namespace AlriRa.Updater
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public sealed partial class App : Application
    {
        /// <summary>
        /// Scratch folder "Updater" under the base directory. InvalidateDirectory empties it on
        /// each start, and DownloadAsync stages files here before ReplaceAsync moves them into
        /// place.
        /// </summary>
        private static readonly string TemporaryDirectory;

        /// <summary>
        /// Set from the client's details in OnStartup before the version query, which uses it as
        /// the first identifier asked for.
        /// </summary>
        public static string Incremental { get; private set; }

        public static TaskScheduler UIScheduler { get; }

        /// <summary>
        /// TemporaryDirectory is built from AppDomain's base directory before the current directory
        /// changes. GetProductVersion hands back the executable's folder through its out parameter,
        /// and setting it as the current directory makes relative paths resolve next to the
        /// executable.
        /// </summary>
        static App()
        {
            TemporaryDirectory = InvalidateDirectory("Updater");
            UIScheduler = UIDispatcher.GetScheduler(DispatcherPriority.Send);
            Log.Info($"******************************** 程序启动 v{GetProductVersion(out var baseDirectory)} ********************************");

            Directory.SetCurrentDirectory(baseDirectory);
        }

        public App()
        {
            // The crash handlers are attached only without a debugger, so while debugging,
            // unhandled exceptions reach the debugger instead of killing the process.
            if (!Debugger.IsAttached)
            {
                AppDomain.CurrentDomain.UnhandledException += (sender, e) => Crashed("应用程序域中存在引发但未处理异常：", e.ExceptionObject as Exception);
                TaskScheduler.UnobservedTaskException += (sender, e) => Crashed("任务中存在引发但未处理异常：", e.Exception);
                DispatcherUnhandledException += (sender, e) => Crashed("应用程序中存在引发但未处理异常：", e.Exception);
            }
        }

        /// <summary>
        /// The awaits use ConfigureAwait(true) so MainWindow calls and base.OnStartup run back on
        /// the dispatcher thread. base.OnStartup is reached only on paths that did not call
        /// Terminate.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            try
            {
                Log.Info("开始检查更新...");

                // A null result means the client's details could not be read; the error box blocks
                // until dismissed, then the process exits.
                var clientInfo = ClientInfo.FromParentProcess();
                if (clientInfo != null)
                {
                    Incremental = clientInfo.Incremental;

                    // Null means nothing to install: either the client is current or the check
                    // already ended the process.
                    var versionInfo = await CheckForUpdateAsync(clientInfo).ConfigureAwait(true);
                    if (versionInfo != null)
                    {
                        Updater.MainWindow.Shown();
                        Updater.MainWindow.SetMessage($"当前版本 v{clientInfo.Version}，正在为您更新到版本 v{versionInfo.Version}。");

                        // Upgrade runs on a pool thread with the client and version pair as state.
                        // The upgrade methods it calls are async void, so this task finishes once
                        // they reach their first await, not when the files are in place.
                        await Task.Factory.StartNew(Upgrade, (clientInfo, versionInfo)).ConfigureAwait(true);
                    }
                    else
                    {
                        Terminate($"当前为最新状态：{clientInfo.Version}");
                    }
                }
                else
                {
                    _ = MessageBox.Show("向程序发送命令时出现问题！".PadRight(64), "错误 - 程序升级", MessageBoxButton.OK, MessageBoxImage.Error);
                    Terminate("向程序发送命令时出现问题！");
                }
            }
            catch (Exception exception)
            {
                Terminate("执行更新时产生异常：", exception);
            }

            base.OnStartup(e);
        }

        /// <summary>
        /// The incremental release is queried first. If its Minimum is at or below the client's
        /// Revision, it is returned only when its Revision is newer. Otherwise the client is too
        /// old for it, and the full product release is queried by Identity. For example, with
        /// client revision 10 and incremental Minimum 12, the product release is fetched; if that
        /// release is at revision 15 it is returned, and if it is at 10 or lower, Failed ends the
        /// process. With Minimum 8 and Revision 10, null is returned.
        /// </summary>
        private static async Task<VersionInfo> CheckForUpdateAsync(ClientInfo clientInfo)
        {
            try
            {
                // One client with a 4096 ms timeout serves both version queries.
                using (var httpClient = new HttpClient() { Timeout = TimeSpan.FromMilliseconds(4096d) })
                {
                    var wittyVersionInfo = await GetVersionInfoAsync(httpClient, clientInfo.Incremental).ConfigureAwait(false);
                    if (wittyVersionInfo != null)
                    {
                        if (wittyVersionInfo.Minimum <= clientInfo.Revision)
                        {
                            if (wittyVersionInfo.Revision > clientInfo.Revision)
                            {
                                return wittyVersionInfo;
                            }
                        }
                        else
                        {
                            var productVersionInfo = await GetVersionInfoAsync(httpClient, clientInfo.Identity).ConfigureAwait(false);
                            if (productVersionInfo != null && productVersionInfo.Revision > clientInfo.Revision)
                            {
                                return productVersionInfo;
                            }
                            else
                            {
                                Failed(clientInfo);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Terminate("获取更新信息时产生异常：", exception);
            }

            return default;
        }

        /// <summary>
        /// Fetches the latest version for an identifier from the version service's path. A failed
        /// result, a success without data, or any exception logs and ends the process, so default
        /// is returned only if Terminate returns.
        /// </summary>
        private static async Task<VersionInfo> GetVersionInfoAsync(HttpClient httpClient, string identifier)
        {
            try
            {
                var response = await httpClient.GetAsync<RequestResult<VersionInfo>>($"{URLs.SSO.QueryLatestVersion}/{identifier}").ConfigureAwait(false);
                if (response)
                {
                    var versionInfo = response.Data;
                    if (versionInfo != null)
                    {
                        return versionInfo;
                    }

                    Terminate("接口返回成功，但不包含实际版本信息！");
                }
                else
                {
                    Terminate($"获取更新信息时发生错误：{response.Code}, {response.Message}");
                }
            }
            catch (Exception exception)
            {
                Terminate("获取更新信息时产生异常：", exception);
            }

            return default;
        }

        /// <summary>
        /// The client is killed first so its files are not held open while being replaced. A
        /// non-null Location selects a full installer download; otherwise the incremental file list
        /// is used.
        /// </summary>
        private void Upgrade((ClientInfo clientInfo, VersionInfo versionInfo) state)
        {
            Kill(state.clientInfo);

            if (state.versionInfo.Location is var location && location != null)
            {
                TotalUpgrade(location);
            }
            else
            {
                IncrementalUpgrade(state);
            }
        }

        /// <summary>
        /// Streams the installer to a temporary path with ".exe" appended, using no timeout and
        /// reading from the headers onward so progress can be reported while the body arrives.
        /// ProgressableStreamContent passes the bytes through the SHA-256 instance and
        /// OnProgressChanged, and the resulting digest is written to the log. The using blocks
        /// close the file before the installer is started with "/R /S", after which the updater
        /// exits.
        /// </summary>
        private static async void TotalUpgrade(string location)
        {
            try
            {
                Updater.MainWindow.SetMessage($"正在下载：{Path.GetFileName(location)}");

                var fileName = $"{Path.GetTempFileName()}.exe";
                using (var httpClient = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan })
                using (var algorithm = SHA256.Create())
                using (var respond = await httpClient.GetAsync(location, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                using (var content = new ProgressableStreamContent(respond.EnsureSuccessStatusCode().Content, algorithm, OnProgressChanged, bufferSize: 32768))
                using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    await content.CopyToAsync(fs).ConfigureAwait(false);

                    Log.Info($"文件“{location}”下载完成，SHA256：{algorithm.Hash?.ToHexString()}");
                }

                Shell.Execute(fileName, "/R /S");
                Terminate();
            }
            catch (Exception exception)
            {
                Terminate("全量升级时发生不可预知的错误：", exception);
            }
        }

        /// <summary>
        /// All files are downloaded before any is replaced. DownloadAsync ends the process on the
        /// first failure, so installed files are untouched unless every download succeeded.
        /// Progress is split 80% for download and 20% for replacement, then the change list runs,
        /// the scratch folder is removed, and the client is restarted.
        /// </summary>
        private static async void IncrementalUpgrade((ClientInfo clientInfo, VersionInfo versionInfo) state)
        {
            try
            {
                var config = state.versionInfo.Config;
                var updateFiles = UpdateFileCollection.Load(config);
                if (updateFiles != null)
                {
                    await DownloadAsync(updateFiles, ratio: 0.8).ConfigureAwait(false);
                    await ReplaceAsync(updateFiles, ratio: 0.2).ConfigureAwait(false);

                    DoChange();

                    Cleanup();

                    Restart(state.clientInfo);
                }
                else
                {
                    Terminate($"读取更新文件列表“{config}”失败！");
                }
            }
            catch (Exception exception)
            {
                Terminate("增量升级时发生不可预知的错误：", exception);
            }
        }

        /// <summary>
        /// The bar never shows less than 1%. For example, 0 of 1,000,000 bytes gives 0.01, and
        /// 500,000 gives 0.5.
        /// </summary>
        private static void OnProgressChanged(long completed, long total)
        {
            Updater.MainWindow.SetProgress(Math.Max(((double)completed) / total, 0.01));
        }

        /// <summary>
        /// Tells the user to install manually, opens the product's about page, and exits.
        /// </summary>
        private static void Failed(ClientInfo clientInfo)
        {
            _ = MessageBox.Show("在线升级失败，请前往官网下载并安装最新版本...".PadRight(48), $"错误 - {clientInfo?.ProductName}", MessageBoxButton.OK, MessageBoxImage.Error);

            Goto();

            Terminate();
        }

        /// <summary>
        /// Opens every AssemblyMetadata entry keyed "URLInfoAbout" through explorer. throwOnError
        /// is false, so a failed launch does not stop the exit that follows.
        /// </summary>
        private static void Goto()
        {
            foreach (var attribute in typeof(App).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
            {
                if (attribute.Key == "URLInfoAbout")
                {
                    Shell.Execute("explorer", attribute.Value, throwOnError: false);
                }
            }
        }

        /// <summary>
        /// Failing to end the client is only logged as a warning, for example when it has already
        /// exited and GetProcessById throws. The upgrade carries on.
        /// </summary>
        private static void Kill(ClientInfo clientInfo)
        {
            try
            {
                using (var process = Process.GetProcessById(clientInfo.PID))
                {
                    process.Kill();
                }
            }
            catch (Exception exception)
            {
                Log.Warn($"结束“{clientInfo.FileName}”进程（PID: {clientInfo.PID}）时产生异常：", exception);
            }
        }

        /// <summary>
        /// Each listed file goes to its relative Path inside the scratch folder, replacing a stale
        /// copy and creating folders as needed. Progress after the i-th file is i/total*ratio; with
        /// 4 files and ratio 0.8 that gives 0.2, 0.4, 0.6 and 0.8. Any error ends the process.
        /// </summary>
        private static async Task DownloadAsync(UpdateFileCollection updateFiles, double ratio)
        {
            using var httpClient = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan };

            var total = updateFiles.Count * 1d;
            var i = 0d;

            foreach (var updateFile in updateFiles)
            {
                try
                {
                    var info = new FileInfo(Path.Combine(TemporaryDirectory, updateFile.Path));
                    if (info.Exists)
                    {
                        info.Delete();
                    }

                    if (!info.Directory.Exists)
                    {
                        info.Directory.Create();
                    }

                    Updater.MainWindow.SetMessage($"正在下载文件：{updateFile.Path}");
                    using (var fileStream = new FileStream(info.FullName, FileMode.Create, FileAccess.Write))
                    using (var httpStream = await httpClient.GetStreamAsync(updateFile.Url).ConfigureAwait(false))
                    {
                        await httpStream.CopyToAsync(fileStream).ConfigureAwait(false);
                        await Task.Delay(256).ConfigureAwait(false);
                        Updater.MainWindow.SetProgress((++i) / total * ratio);
                    }
                }
                catch (Exception exception)
                {
                    Terminate($"下载”{updateFile.Path}“文件时产生异常：", exception);
                }
            }
        }

        /// <summary>
        /// For each file, an existing installed copy is renamed to "&lt;staged path&gt;.old" inside
        /// the scratch folder, and the staged file is then moved into place. Progress starts at 1 -
        /// ratio; with 4 files and ratio 0.2 it reads 0.85, 0.9, 0.95 and 1.0. On any error, the
        /// files replaced so far are restored and the process exits.
        /// </summary>
        private static async Task ReplaceAsync(UpdateFileCollection updateFiles, double ratio)
        {
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var replacedMap = new System.Collections.Generic.Dictionary<string, string>();

            var total = updateFiles.Count * 1d;
            var basic = 1d - ratio;
            var i = 0d;

            foreach (var updateFile in updateFiles)
            {
                try
                {
                    Updater.MainWindow.SetMessage($"正在替换文件：{updateFile.Path}");

                    var remoteFile = Path.Combine(TemporaryDirectory, updateFile.Path);
                    var localFile = Path.Combine(baseDirectory, updateFile.Path);
                    var oldFile = $"{remoteFile}.old";

                    // Creates the target's parent folder so a file in a new subfolder can be moved
                    // in.
                    EnsureDirectory(localFile);

                    if (File.Exists(localFile))
                    {
                        File.Move(localFile, oldFile, overwrite: true);
                        await Task.Delay(256).ConfigureAwait(false);
                    }

                    // The entry is recorded before the new file is moved, so a failure on this
                    // move is also rolled back. A file with no earlier copy has no ".old", and
                    // rollback simply deletes it. A path listed twice makes Add throw, which
                    // triggers rollback.
                    replacedMap.Add(localFile, oldFile);

                    File.Move(remoteFile, localFile, overwrite: true);
                    await Task.Delay(256).ConfigureAwait(false);

                    Updater.MainWindow.SetProgress(basic + (++i) / total * ratio);
                }
                catch (Exception exception)
                {
                    Log.Warn(message: $"替换”{updateFile.Path}“文件时产生异常：", exception);

                    Rollingback(replacedMap);

                    Terminate();
                }
            }
        }

        /// <summary>
        /// For every recorded pair, deletes whatever is installed and moves the ".old" copy back if
        /// one exists. Backups live in the scratch folder, so this must run before Cleanup.
        /// </summary>
        private static void Rollingback(System.Collections.Generic.Dictionary<string, string> replacedMap)
        {
            Log.Info("开始恢复文件...");

            foreach (var (localFile, oldFile) in replacedMap)
            {
                Updater.MainWindow.SetMessage($"正在恢复文件：{localFile}");

                if (File.Exists(localFile))
                {
                    File.Delete(localFile);
                }

                if (File.Exists(oldFile))
                {
                    File.Move(oldFile, localFile, overwrite: true);
                }
            }
        }

        /// <summary>
        /// Applies the change list in a fixed order: create folders, create empty files, delete
        /// folders recursively, delete files, move files, then run files elevated. A folder created
        /// first can therefore receive files in the next step. A null list returns before
        /// CompleteChange. An exception other than a declined elevation escapes to
        /// IncrementalUpgrade, so CompleteChange is skipped.
        /// </summary>
        private static void DoChange()
        {
            Updater.MainWindow.SetMessage("正在执行变更...");

            var changed = ChangeFiles.LoadChangeFiles();
            if (changed == null)
            {
                return;
            }

            if (!(changed.AddDirectories is null) && changed.AddDirectories.Count > 0)
            {
                foreach (var directory in changed.AddDirectories)
                {
                    var destination = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, directory);
                    if (!Directory.Exists(destination))
                    {
                        Directory.CreateDirectory(destination);
                    }
                }
            }

            if (!(changed.AddFiles is null) && changed.AddFiles.Count > 0)
            {
                foreach (var file in changed.AddFiles)
                {
                    var destination = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
                    if (!File.Exists(destination))
                    {
                        // File.Create opens a stream; disposing it at once leaves an empty file
                        // that is not held open.
                        File.Create(destination).Dispose();
                    }
                }
            }

            if (!(changed.DeleteDirectories is null) && changed.DeleteDirectories.Count > 0)
            {
                foreach (var directory in changed.DeleteDirectories)
                {
                    var destination = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, directory);
                    if (Directory.Exists(destination))
                    {
                        Directory.Delete(destination, recursive: true);
                    }
                }
            }

            if (!(changed.DeleteFiles is null) && changed.DeleteFiles.Count > 0)
            {
                foreach (var file in changed.DeleteFiles)
                {
                    var destination = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
                    if (File.Exists(destination))
                    {
                        File.Delete(destination);
                    }
                }
            }

            if (!(changed.MoveFiles is null) && changed.MoveFiles.Count > 0)
            {
                foreach (var file in changed.MoveFiles)
                {
                    var source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file.File);
                    var destination = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file.MoveTo);

                    // With no source file, an existing destination is left untouched.
                    if (File.Exists(source) && File.Exists(destination))
                    {
                        File.Delete(destination); // 必须先删除
                    }

                    if (File.Exists(source))
                    {
                        File.Move(source, destination);
                    }
                }
            }

            if (!(changed.ExecuteFiles is null) && changed.ExecuteFiles.Count > 0)
            {
                foreach (var file in changed.ExecuteFiles)
                {
                    var destination = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
                    if (File.Exists(destination))
                    {
                        // The "runas" verb with shell execute asks Windows to start the file with
                        // administrator rights. The working directory is the base directory.
                        var processInfo = new ProcessStartInfo
                        {
                            Verb = "runas",
                            FileName = destination,
                            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                            UseShellExecute = true,
                            ErrorDialog = false,
                        };

                        try
                        {
                            Process.Start(processInfo)?.Dispose();
                        }
                        catch (System.ComponentModel.Win32Exception exception) when (exception.NativeErrorCode == 1223)
                        {
                            // ERROR_CANCELLED: the user declined the elevation prompt. The file is skipped, so
                            // the change still completes instead of being replayed on the next start.
                        }
                    }
                }
            }

            ChangeFiles.CompleteChange();
        }

        /// <summary>
        /// Starts the client from its own folder. ErrorDialog lets Windows show its error dialog if
        /// the start fails. The updater then exits whether or not a process was returned.
        /// </summary>
        private static void Restart(ClientInfo clientInfo)
        {
            Updater.MainWindow.SetMessage("正在启动程序，请稍候...");

            var processInfo = new ProcessStartInfo
            {
                FileName = clientInfo.FileName,
                WorkingDirectory = Path.GetDirectoryName(clientInfo.FileName),
                UseShellExecute = true,
                ErrorDialog = true,
            };

            Process.Start(processInfo)?.Dispose();

            Terminate();
        }

        /// <summary>
        /// Errors are ignored; a leftover folder is wiped on the next start anyway.
        /// </summary>
        private static void Cleanup()
        {
            try
            {
                Directory.Delete(TemporaryDirectory, true);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Deletes the folder recursively and recreates it empty, so files from an earlier run,
        /// including ".old" backups, are gone. A deletion failure throws from the static
        /// constructor.
        /// </summary>
        private static string InvalidateDirectory(string name)
        {
            var directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            if (Directory.Exists(directory))
            {
                Directory.Delete(directory, true);
            }

            Directory.CreateDirectory(directory);
            return directory;
        }

        private static string EnsureDirectory(string fileName)
        {
            var directory = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return fileName;
        }

        /// <summary>
        /// Exits with code 0 on both success and failure paths. Kill runs only if Exit returns.
        /// </summary>
        private static void Terminate()
        {
            Environment.Exit(0);
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Logs the message, with the exception when given, then exits.
        /// </summary>
        private static void Terminate(string message, Exception exception = default)
        {
            Log.Error(message, exception);
            Terminate();
        }

        /// <summary>
        /// Logs the crash and kills only this process, not its children. If logging or killing
        /// throws, Exit is tried instead.
        /// </summary>
        private static void Crashed(string message, Exception exception)
        {
            try
            {
                Log.Fatal(message, exception);
                Process.GetCurrentProcess().Kill(entireProcessTree: false);
            }
            catch (Exception)
            {
                Environment.Exit(0);
                throw;
            }
        }

        /// <summary>
        /// Reads the main module's path and product version, disposing both the process and the
        /// module objects.
        /// </summary>
        private static string GetProductVersion(out string baseDirectory)
        {
            using (var process = Process.GetCurrentProcess())
            using (var module = process.MainModule)
            {
                baseDirectory = Path.GetDirectoryName(module.FileName);
                return module.FileVersionInfo.ProductVersion;
            }
        }
    }
}
