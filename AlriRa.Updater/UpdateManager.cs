/*
 * Runs the update for a client application whose details come from the parent process. It queries
 * a version service, and when a newer revision exists it shows the window, kills the client and
 * applies one of two paths. The full path downloads an installer and runs it. The incremental path
 * downloads each listed file into a temporary folder (the first 80% of progress), moves each one
 * into place while keeping a .old backup (the last 20%), applies the change set, deletes the
 * temporary folder and restarts the client. Every failure ends in Terminate, which logs a fatal
 * entry and exits the process; a failed replacement first restores the backups.
 */
using AlriRa.Diagnostics;
using AlriRa.Net.Http;
using AlriRa.Updater.Models;
using AlriRa.Updater.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static AlriRa.Logger.Log<AlriRa.Logger.Default>;

namespace AlriRa.Updater
{
    internal static class UpdateManager
    {
        /// <summary>
        /// Holds the client's incremental identifier; set once in Startup before the version check.
        /// </summary>
        public static string? Incremental { get; private set; }

        /// <summary>
        /// Top-level entry point; all exceptions are caught here and routed to Terminate, because
        /// an async void method gives callers no Task to observe.
        /// </summary>
        public static async void Startup()
        {
            try
            {
                Info($"开始检查更新...");

                // A null result means the client's details could not be obtained, which leads to
                // an error box and exit.
                var clientInfo = ClientInfo.FromParentProcess();
                if (clientInfo != null)
                {
                    Incremental = clientInfo.Incremental;
                    // ConfigureAwait(true) resumes on the captured context, so the MainWindow
                    // calls that follow run there.
                    var versionInfo = await CheckForUpdateAsync(clientInfo).ConfigureAwait(true);
                    if (versionInfo != null)
                    {
                        MainWindow.Shown();
                        MainWindow.SetMessage($"当前版本 v{clientInfo.Version}，正在为您更新到版本 v{versionInfo.Version}。");
                        // Runs Upgrade through the task factory with both infos as state, off the
                        // current context.
                        await Task.Factory.StartNew(Upgrade, (clientInfo, versionInfo)).ConfigureAwait(true);
                    }
                    else
                    {
                        Terminate($"当前为最新状态：{clientInfo.Version}");
                    }
                }
                else
                {
                    _ = MessageBox.Show($"向程序发送命令时出现问题！".PadRight(64), "错误 - 程序升级", MessageBoxButton.OK, MessageBoxImage.Error);
                    Terminate("向程序发送命令时出现问题！");
                }
            }
            catch (Exception ex)
            {
                Terminate("执行更新时产生异常：", ex);
            }
        }

        private static async Task<VersionInfo?> CheckForUpdateAsync(ClientInfo clientInfo)
        {
            try
            {
                // Each version query shares this client and its 4096 ms timeout.
                using var httpClient = new System.Net.Http.HttpClient
                {
                    Timeout = TimeSpan.FromMilliseconds(4096)
                };

                var info = await GetVersionInfoAsync(httpClient, clientInfo.Incremental!).ConfigureAwait(false);
                if (info != null)
                {
                    // Minimum is the lowest client revision the incremental release accepts. E.g.
                    // Minimum 10, Revision 15: a client at 12 gets this info, a client at 15 gets
                    // null (up to date), and a client at 8 falls through to a query by Identity.
                    if (info.Minimum <= clientInfo.Revision)
                    {
                        if (info.Revision > clientInfo.Revision) return info;
                    }
                    else
                    {
                        var final = await GetVersionInfoAsync(httpClient, clientInfo.Identity!).ConfigureAwait(false);
                        if (final != null && final.Revision > clientInfo.Revision)
                        {
                            return final;
                        }
                        // Neither release is newer, so Failed shows an error, opens the product
                        // page and exits.
                        Failed(clientInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                Terminate("获取更新信息时产生异常：", ex);
            }

            // Null tells Startup there is no update.
            return default;
        }

        private static async Task<VersionInfo?> GetVersionInfoAsync(System.Net.Http.HttpClient httpClient, string identifier)
        {
            try
            {
                var result = await httpClient.GetAsync<RequestResult<VersionInfo>>($"{URLs.SSO.QueryLatestVersion}/{identifier}").ConfigureAwait(false);
                // The result is tested directly as a condition, relying on RequestResult's own
                // bool conversion for success.
                if (result)
                {
                    if (result.Data != null) return result.Data;
                    // Terminate exits the process, so the error below is reached only when the
                    // request itself failed.
                    Terminate("接口返回成功，但不包含实际版本信息！");
                }
                Terminate($"获取更新信息时发生错误：{result.Code}, {result.Message}");
            }
            catch (Exception ex)
            {
                Terminate("获取更新信息时产生异常：", ex);
            }
            return default;
        }

        private static void Upgrade((ClientInfo clientInfo, VersionInfo versionInfo) state)
        {
            // The client is ended before any file is touched; if this fails, only a warning is
            // logged and the upgrade continues.
            Kill(state.clientInfo);

            // A download location selects the full installer; without one, the version's Config
            // drives an incremental update.
            var location = state.versionInfo.Location;
            if (location != null)
            {
                TotalUpgrade(location);
            }
            else
            {
                IncrementalUpgrade(state);
            }
        }

        private static async void TotalUpgrade(string location)
        {
            try
            {
                MainWindow.SetMessage($"正在下载：{Path.GetFileName(location)}");

                // GetTempFileName creates an empty file; appending ".exe" names a different, new
                // file with an executable extension.
                var fileName = $"{Path.GetTempFileName()}.exe";
                using var httpClient = new System.Net.Http.HttpClient { Timeout = Timeout.InfiniteTimeSpan };
                using var algorithm = System.Security.Cryptography.SHA256.Create();
                // ResponseHeadersRead returns once headers arrive, so the body streams through the
                // progress and hash wrapper instead of being buffered first.
                using var respond = await httpClient.GetAsync(location, System.Net.Http.HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
                using var content = new System.Net.Http.ProgressableStreamContent(
                    respond.EnsureSuccessStatusCode().Content, algorithm, OnProgressChanged);
                using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    await content.CopyToAsync(fs).ConfigureAwait(false);
                    // The hash is read only after the copy, once every byte has passed through the
                    // algorithm.
                    Info($"文件“{location}”下载完成，SHA256：{algorithm.Hash?.ToHexString()}");
                }

                // Launches the downloaded installer with the "/R /S" arguments.
                Shell.Execute(fileName, "/R /S", true);
            }
            catch (Exception ex)
            {
                Terminate("全量升级时发生不可预知的错误：", ex);
            }

            // Reached both after the installer is launched and after a logged failure.
            Terminate();
        }

        private static async void IncrementalUpgrade((ClientInfo clientInfo, VersionInfo versionInfo) state)
        {
            try
            {
                var files = UpdateFileCollection.Load(state.versionInfo.Config!);
                if (files != null)
                {
                    // The weights split one progress bar: downloads move it from 0 to 0.8,
                    // replacements from 0.8 to 1.0.
                    await DownloadAsync(files, 0.8).ConfigureAwait(false);
                    await ReplaceAsync(files, 0.2).ConfigureAwait(false);
                    DoChange();
                    Cleanup();
                    // Item1 is the client info, so the same executable that was killed is started
                    // again.
                    Restart(state.Item1);
                }
                else
                {
                    Terminate($"读取更新文件列表“{state.versionInfo.Config}”失败！");
                }
            }
            catch (Exception ex)
            {
                Terminate("增量升级时发生不可预知的错误：", ex);
            }
        }

        private static void OnProgressChanged(long completed, long total)
        {
            // Reports the downloaded fraction with a floor of 0.01, so the bar shows movement at
            // once; e.g. 0 of 1000 bytes gives 0.01, and 500 of 1000 gives 0.5.
            MainWindow.SetProgress(Math.Max(((double)completed) / total, 0.01));
        }

        private static void Failed(ClientInfo? clientInfo)
        {
            _ = MessageBox.Show($"在线升级失败，请前往官网下载并安装最新版本...".PadRight(48), $"错误 - {clientInfo?.ProductName}", MessageBoxButton.OK, MessageBoxImage.Error);
            Goto();
            Terminate();
        }

        private static void Goto()
        {
            // Opens every URLInfoAbout metadata value declared on the App assembly through
            // explorer.
            foreach (var item in typeof(App).Assembly.GetCustomAttributes<System.Reflection.AssemblyMetadataAttribute>())
            {
                if (item.Key == "URLInfoAbout")
                {
                    Shell.Execute("explorer", item.Value, false);
                }
            }
        }

        private static void Kill(ClientInfo clientInfo)
        {
            try
            {
                using var process = System.Diagnostics.Process.GetProcessById(clientInfo.PID);
                process.Kill();
            }
            catch (Exception ex)
            {
                Warn($"结束“{clientInfo.FileName}”进程（PID: {clientInfo.PID}）时产生异常：", ex);
            }
        }

        private static async Task DownloadAsync(UpdateFileCollection updateFiles, double ratio)
        {
            using var httpClient = new System.Net.Http.HttpClient { Timeout = Timeout.InfiniteTimeSpan };

            // Counters are doubles so that i / total divides in floating point; with 4 files and
            // ratio 0.8, progress reads 0.2 after the first file and 0.8 after the last.
            double total = updateFiles.Count, i = 0;
            foreach (var updateFile in updateFiles)
            {
                try
                {
                    var fileInfo = new FileInfo(Path.Combine(TemporaryDirectory, updateFile.Path!));
                    // A copy left by an earlier run is removed before writing.
                    if (fileInfo.Exists)
                    {
                        fileInfo.Delete();
                    }
                    if (!fileInfo.Directory!.Exists)
                    {
                        fileInfo.Directory.Create();
                    }

                    MainWindow.SetMessage($"正在下载文件：{updateFile.Path}");

                    var fileStream = new FileStream(fileInfo.FullName, FileMode.Create, FileAccess.Write);
                    using (fileStream)
                    {
                        var httpStream = await httpClient.GetStreamAsync(updateFile.Url).ConfigureAwait(false);
                        using (httpStream) await httpStream.CopyToAsync(fileStream).ConfigureAwait(false);
                        await Task.Delay(256).ConfigureAwait(false);

                        MainWindow.SetProgress((++i) / total * ratio);
                    }
                }
                catch (Exception ex)
                {
                    // A failure on any single file ends the whole updater; nothing has been
                    // replaced yet at this stage.
                    Terminate($"下载”{updateFile.Path}“文件时产生异常：", ex);
                }
            }
        }

        private static async Task ReplaceAsync(UpdateFileCollection updateFiles, double ratio)
        {
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var replacedMap = new Dictionary<string, string>();

            // basic = 1 - ratio is where this phase starts; with ratio 0.2 and 4 files, progress
            // after the second file is 0.8 + 2 / 4 × 0.2 = 0.9.
            double total = updateFiles.Count, basic = 1 - ratio, i = 0;
            foreach (var updateFile in updateFiles)
            {
                try
                {
                    MainWindow.SetMessage($"正在替换文件：{updateFile.Path}");

                    var remoteFile = Path.Combine(TemporaryDirectory, updateFile.Path!);
                    var localFile = Path.Combine(baseDirectory, updateFile.Path!);
                    // Backups sit beside the downloads in the temporary folder, so Cleanup removes
                    // them after a successful run.
                    var oldFile = $"{remoteFile}.old";

                    _ = EnsureDirectory(localFile);
                    if (File.Exists(localFile))
                    {
                        // Overwrite is on, so a backup left from an earlier attempt is replaced.
                        File.Move(localFile, oldFile, true);

                        await Task.Delay(256).ConfigureAwait(false);
                    }

                    // Every target is recorded, including new files with no backup; rollback then
                    // deletes such a file and finds no .old to restore.
                    replacedMap.Add(localFile, oldFile);
                    File.Move(remoteFile, localFile, true);

                    await Task.Delay(256).ConfigureAwait(false);

                    MainWindow.SetProgress(basic + (++i) / total * ratio);
                }
                catch (Exception ex)
                {
                    Warn($"替换”{updateFile.Path}“文件时产生异常：", ex);
                    // Restores the files replaced so far and exits; files not yet reached were
                    // never touched.
                    Rollingback(replacedMap);
                    Terminate();
                }
            }
        }

        private static void Rollingback(Dictionary<string, string> replacedMap)
        {
            Info($"开始恢复文件...");
            // For each entry, the new file is deleted first, then its backup is moved back under
            // the original name.
            foreach (var (localFile, oldFile) in replacedMap)
            {
                MainWindow.SetMessage($"正在恢复文件：{localFile}");
                if (File.Exists(localFile)) File.Delete(localFile);
                if (File.Exists(oldFile)) File.Move(oldFile, localFile, true);
            }
        }

        /// <summary>
        /// Follows the same steps as AutoUpdater.DoChange, adding a status message and disposing
        /// the started processes.
        /// </summary>
        private static void DoChange()
        {
            MainWindow.SetMessage($"正在执行变更...");

            var change = ChangeFiles.LoadChangeFiles();
            if (change == null) return;

            if (change.AddDirectories != null && change.AddDirectories.Count > 0)
            {
                foreach (var item in change.AddDirectories)
                {
                    var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item);
                    if (!Directory.Exists(dir))
                    {
                        _ = Directory.CreateDirectory(dir);
                    }
                }
            }

            if (change.AddFiles != null && change.AddFiles.Count > 0)
            {
                foreach (var item in change.AddFiles)
                {
                    var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item);
                    if (!File.Exists(file))
                    {
                        File.Create(file).Dispose();
                    }
                }
            }

            if (change.DeleteDirectories != null && change.DeleteDirectories.Count > 0)
            {
                foreach (var item in change.DeleteDirectories)
                {
                    var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item);
                    if (Directory.Exists(dir))
                    {
                        Directory.Delete(dir, true);
                    }
                }
            }

            if (change.DeleteFiles != null && change.DeleteFiles.Count > 0)
            {
                foreach (var item in change.DeleteFiles)
                {
                    var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item);
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
            }

            if (change.MoveFiles != null && change.MoveFiles.Count > 0)
            {
                foreach (var item in change.MoveFiles)
                {
                    var from = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item.File!);
                    var to = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item.MoveTo!);
                    if (File.Exists(from) && File.Exists(to)) File.Delete(to);
                    if (File.Exists(from)) File.Move(from, to);
                }
            }

            if (change.ExecuteFiles != null && change.ExecuteFiles.Count > 0)
            {
                foreach (var item in change.ExecuteFiles)
                {
                    var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item);
                    if (System.IO.File.Exists(file))
                    {
                        try
                        {
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                            {
                                Verb = "runas",
                                FileName = file,
                                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                                UseShellExecute = true,
                                ErrorDialog = false
                            })?.Dispose();
                        }
                        catch (System.ComponentModel.Win32Exception e) when (e.NativeErrorCode == 1223)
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
        /// ErrorDialog shows the Windows error dialog if the client cannot be launched.
        /// </summary>
        private static void Restart(ClientInfo clientInfo)
        {
            MainWindow.SetMessage("正在启动程序，请稍候...");

            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = clientInfo.FileName,
                WorkingDirectory = Path.GetDirectoryName(clientInfo.FileName),
                UseShellExecute = true,
                ErrorDialog = true
            })?.Dispose();

            Terminate();
        }

        private static void Cleanup()
        {
            try
            {
                // Failures are ignored; whatever remains is wiped the next time TemporaryDirectory
                // is initialized.
                Directory.Delete(TemporaryDirectory, true);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Resolves to an "Updater" folder under the base directory, which is deleted and recreated
        /// when the class is initialized, so downloads start from an empty folder.
        /// </summary>
        private static readonly string TemporaryDirectory = InvalidateDirectory(nameof(Updater));

        private static string InvalidateDirectory(string name)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            _ = Directory.CreateDirectory(path);

            return path;
        }

        private static string EnsureDirectory(string fileName)
        {
            var dir = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(dir))
            {
                _ = Directory.CreateDirectory(dir);
            }
            return fileName;
        }

        private static void Terminate()
        {
            // The exit code is 0 on every path, failures included.
            Environment.Exit(0);
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        private static void Terminate(string message, Exception? exception = default)
        {
            // Logs the message and exception at fatal level before exiting.
            Fatal(message, exception);
            Terminate();
        }
    }
}
