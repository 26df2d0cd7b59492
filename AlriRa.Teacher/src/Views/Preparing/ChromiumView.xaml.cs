/*
 * Hosts the web-based preparation page in an embedded Chromium browser and runs a two-way bridge
 * between that page and the desktop application. Page calls arrive through a bound object as an
 * integer command plus a JSON-like payload, are routed by command to a handler, deserialized into
 * a small private type and run either inline or on the UI dispatcher. In the other direction,
 * token changes, transfer progress and sidebar navigation are pushed to the page by calling its
 * cefcalljs function with a command number and a serialized payload. A static reference to the
 * last constructed view lets other code reload the page or navigate it, and a static switching
 * flag keeps page-driven and sidebar-driven navigation from echoing each other.
 */
using CefSharp;
using CefSharp.JavascriptBinding;
using CefSharp.Wpf;
using AlriRa.Logger;
using AlriRa.Teacher.Models;
using AlriRa.Teacher.Models.Material;
using AlriRa.Teacher.Models.Teaching;
using AlriRa.Teacher.Properties;
using AlriRa.Teacher.ViewModels.Preparing.Material;
using AlriRa.Teacher.Views.Teaching;
using AlriRa.Teacher.Views.Teaching.Directly;
using AlriRa.Teacher.Views.Teaching.Observe;
using AlriRa.Teacher.Views.Teaching.Remotely;
using AlriRa.QCloud.COS;
using AlriRa.Windows.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AlriRa.Diagnostics;

namespace AlriRa.Teacher.Views.Preparing
{
    /// <summary>
    /// ChromiumView.xaml 的交互逻辑
    /// </summary>
    public sealed partial class ChromiumView : ModuleBase
    {
        #region Public Properties

        /// <summary>
        /// The school ID comes from application state, and the current tick count is appended as
        /// the t query value, so each read produces a different URL.
        /// </summary>
        public string Address => $"{AppSettings.Teacher}/#/schoolpage?schoolId={Application.Current.Get<string>("User.Selected.School.ID")}&t=0.{DateTime.Now.Ticks}";

        #endregion Public Properties

        #region Constructors

        public ChromiumView() : base(Features.Calendar | Features.Curriculum | Features.Examination | Features.Material | Features.School)
        {
            InitializeComponent();

            // The static view field is overwritten by every new instance, so the static Reload and
            // GoToAsync members always target the most recently constructed view.
            view = this;
            DataContext = this;

            // These are static event sources, so the handlers fire for this instance whenever the
            // token or either transfer collection changes, regardless of which page is showing.
            Settings.Default.PropertyChanged += Default_PropertyChanged;
            TransferManager.UploadCollectionNotify += TransferManager_UploadCollectionNotify;
            TransferManager.DownloadCollectionNotify += TransferManager_DownloadCollectionNotify;
        }

        #endregion Constructors

        #region Public Methods

        public override void OnApplyTemplate()
        {
            // Exposes a JavaScriptHandler as boundObject; when the page calls its
            // webcalljs(command, e) method, the call is forwarded to OnExecuteAsync.
            Chromium.ReregisterAsyncJsObject("boundObject", new JavaScriptHandler(OnExecuteAsync), true);
            base.OnApplyTemplate();
        }

        #endregion Public Methods

        #region Protected Methods

        protected override async void OnSelectedSidebarChanged(Sidebar oldValue, Sidebar newValue)
        {
            // A null new value is ignored, and while a Switchable scope is open the change came
            // from the page itself through OnSwitchToAsync, so sending GoTo back to the page would
            // only echo its own request.
            if(newValue is not null && !Switchable.IsSwitching)
            {
                _ = await GoToAsync(new GoTo(newValue.Feature));
            }
            base.OnSelectedSidebarChanged(oldValue, newValue);
        }

        #endregion Protected Methods
        #region Private Methods 为 Web 页面提供调用 .Net 方法的接口

        private void Default_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Token changes are forwarded; the page receives the same s/t shape that
            // GetTokenAsync returns when the page asks for the token itself.
            if(e.PropertyName == nameof(Settings.Default.Token))
            {
                _ = EvaluateScriptAsync((int)Is.RefreshToken, new { s = Settings.Default.Token, t = Settings.Default.TokenScheme });
            }
        }

        private async void TransferManager_DownloadCollectionNotify(System.Collections.Generic.IEnumerable<DownloadTask> e)
        {
            // The page receives the whole task sequence as JSON, not just the task that changed.
            _ = await EvaluateScriptAsync((int)Is.DownloadProgress, e).ConfigureAwait(false);
        }

        private async void TransferManager_UploadCollectionNotify(System.Collections.Generic.IEnumerable<UploadTask> e)
        {
            _ = await EvaluateScriptAsync((int)Is.UploadProgress, e).ConfigureAwait(false);
        }

        /// <summary>
        /// Locks the typed Func overload of ExecuteAsync, so page calls routed through it run one
        /// at a time.
        /// </summary>
        private readonly object sync = new object();

        /// <summary>
        /// Before the main frame can run scripts, this returns a completed failure response instead
        /// of calling into the page. Otherwise it calls the page's global cefcalljs with the
        /// command number and the payload already serialized to a JSON string, so the page gets a
        /// string argument, not an object.
        /// </summary>
        public Task<JavascriptResponse> EvaluateScriptAsync(int command, object e)
        {
            if(!Chromium.CanExecuteJavascriptInMainFrame)
            {
                return Task.FromResult(new JavascriptResponse { Success = false, Message = "尚未初始化" });
            }
            return Chromium.EvaluateScriptAsync("cefcalljs", command, JsonConvert.SerializeObject(e));
        }

        private object OnExecuteAsync(int command, object e)
        {
            // Each command picks a payload type and whether the handler must run on the UI thread.
            // Commands with no matching case return null to the page. For Unauthorized, a missing
            // payload becomes an empty string before conversion.
            return command switch
            {
                (int)Is.RefreshToken => ExecuteAsync(GetTokenAsync, false),
                (int)Is.SwitchTo => ExecuteAsync<GoTo>(e, OnSwitchToAsync, true),
                (int)Is.OpenTaskWindow => ExecuteAsync<LessonInfo>(e, OnTeachingAsync, true),
                (int)Is.Download => ExecuteAsync<Download[]>(e, OnDownloadAsync, false),
                (int)Is.Upload => ExecuteAsync<Upload>(e, OnUploadAsync, true),
                (int)Is.GetDownloadCollection => ExecuteAsync(OnGetDownloadCollectionAsync, false),
                (int)Is.GetUploadCollection => ExecuteAsync(OnGetUploadCollectionAsync, false),
                (int)Is.DownloadControl => ExecuteAsync<TaskControl>(e, OnDownloadControlAsync, false),
                (int)Is.UploadControl => ExecuteAsync<TaskControl>(e, OnUploadControlAsync, false),
                (int)Is.OpenWeb => ExecuteAsync<OpenWeb>(e, OnOpenWebAsync, false),
                (int)Is.Unauthorized => ExecuteAsync<string>(e ?? string.Empty, Authentication.Unauthorized, true),
                (int)Is.InvalidateToken => ExecuteAsync<string>(e, Authentication.InvalidateToken, true),
                (int)Is.UpdateAvatar => ExecuteAsync<string>(e, RefreshAvatar, true),
                _ => default!,
            };
        }

        /// <summary>
        /// The payload is converted through JToken into T before the action runs. With uiAccess the
        /// action runs synchronously on the dispatcher. Any exception, including a failed
        /// conversion, is only logged, and the page still receives ValidResponse.
        /// </summary>
        private object ExecuteAsync<T>(object e, Action<T> action, bool uiAccess)
        {
            try
            {
                T? data = JToken.FromObject(e).ToObject<T>();
                if(uiAccess)
                {
                    _ = Dispatcher.Invoke(action, data);
                }
                else
                {
                    action.Invoke(data!);
                }
            }
            catch(Exception ex)
            {
                Log<Logger.Default>.Error($"执行“{action}”方法时产生异常：", ex);
            }
            return ValidResponse;
        }

        /// <summary>
        /// Unlike the Action overload, this one holds the sync lock for both conversion and
        /// execution, and it returns the handler's result to the page. On an exception it returns a
        /// failed JavascriptResponse with the exception message as Result.
        /// </summary>
        private object ExecuteAsync<T>(object e, Func<T, object> func, bool uiAccess)
        {
            try
            {
                lock(sync)
                {
                    // When uiAccess is true, the lock is held while the handler runs on the
                    // dispatcher thread.
                    T data = JToken.FromObject(e).ToObject<T>()!;
                    return uiAccess ? Dispatcher.Invoke(func, data) : func.Invoke(data)!;
                }
            }
            catch(Exception ex)
            {
                Log<Logger.Default>.Error($"执行“{func}”方法时产生异常：", ex);
                return new JavascriptResponse { Success = false, Message = "异常", Result = ex.Message };
            }
        }

        /// <summary>
        /// Used for commands without a payload. No lock is taken, and on an exception the page
        /// receives null.
        /// </summary>
        private object ExecuteAsync(Func<object?> func, bool uiAccess)
        {
            try
            {
                return uiAccess ? Dispatcher.Invoke(func) : func();
            }
            catch(Exception ex)
            {
                Log<Logger.Default>.Error($"执行“{func}”方法时产生异常：", ex);
                return default!;
            }
        }

        private static object GetTokenAsync()
        {
            // s carries the token and t carries its scheme. Default_PropertyChanged pushes the
            // same two names, so the page can handle both paths the same way.
            return new { s = Settings.Default.Token, t = Settings.Default.TokenScheme };
        }

        private object OnSwitchToAsync(GoTo @goto)
        {
            string fea = @goto.Module;
            // Nothing happens unless the view sits in a MainWindow that already has a selected
            // sidebar.
            if(Window.GetWindow(this) is MainWindow main && main.SelectedSidebar is not null)
            {
                foreach(Sidebar s in main.Sidebars)
                {
                    // The module name is matched exactly against each sidebar's Anchor. The loop
                    // does not stop at the first match, so if several sidebars share an anchor,
                    // the last one ends up selected.
                    if(s.Anchor == fea)
                    {
                        // SyncRoot serializes switches, and the Switchable scope raises
                        // IsSwitching while the selection changes, so OnSelectedSidebarChanged
                        // skips sending GoTo back to the page.
                        lock(Switchable.SyncRoot)
                        {
                            using(new Switchable())
                            {
                                main.SetCurrentValue(MainWindow.SelectedSidebarProperty, s);
                            }
                        }
                    }
                }
            }

            return ValidResponse;
        }

        /// <summary>
        /// Because this method is async, the typed Func overload of ExecuteAsync hands the page the
        /// Task object it returns, not the final JavascriptResponse. ConfigureAwait(true) keeps the
        /// continuations on the UI thread, where the new windows are created and shown.
        /// </summary>
        private async Task<object> OnTeachingAsync(LessonInfo lessonInfo)
        {
            if(lessonInfo is null)
            {
                return new JavascriptResponse { Success = false, Message = "参数错误", Result = lessonInfo };
            }

            // Only one teaching window is allowed. The same lesson restores the open window, and a
            // different lesson gets a toast. If the open window has no LessonInfo, nothing
            // happens.
            if(Application.Current.Windows.OfType<TeachingWindow>().FirstOrDefault() is TeachingWindow window)
            {
                if(window.LessonInfo is LessonInfo li)
                {
                    if(li.LessonID == lessonInfo.LessonID)
                    {
                        window.Restore();
                    }
                    else
                    {
                        Toast.Show("已有授课教室在运行中，请关闭当前教室后重试...", 2048);
                    }
                }
            }
            else
            {
                switch(lessonInfo.Type)
                {
                    case -1:
                        Toast.Show("数据异常", 2048);
                        break;
                    // For the Self role, a successful identity check opens the remote window.
                    // Otherwise the school check decides between the teaching-assistant window and
                    // the observe-only window.
                    case (int)TeachingRole.Self:
                        if(await ObserveWindow.CheckIdentity(lessonInfo.LessonID).ConfigureAwait(true))
                        {
                            new RemotelyWindow(lessonInfo).Show();
                        }
                        else
                        {
                            if(await ObserveWindow.CheckEdu(lessonInfo.SchoolId).ConfigureAwait(true))
                            {
                                new TeachingAssistantWindow(lessonInfo).Show();
                            }
                            else
                            {
                                new ObserveWindow(lessonInfo).Show();
                            }
                        }
                        break;
                    case (int)TeachingRole.Teacher:
                        new DirectlyWindow(lessonInfo).Show();
                        break;
                    // Any Type other than -1, Self or Teacher opens nothing, yet the page is still
                    // told the call completed.
                    default:
                        break;
                }
            }
            return new JavascriptResponse { Success = true, Message = "已完成" };
        }

        private static object OnDownloadAsync(Download[] downloadCollection)
        {
            // Each item is queued independently, with its Key (JSON "url") and display Name. If
            // the array is null, the loop throws, and ExecuteAsync turns that into a failed
            // response.
            foreach(Download download in downloadCollection)
            {
                TransferManager.DownloadAsync(download.Key, download.Name);
            }
            return ValidResponse;
        }

        private object OnUploadAsync(Upload upload)
        {
            // Compares full paths with ordinal, case-sensitive equality, so the same file spelled
            // with different casing counts as a new upload.
            bool Exists(System.Collections.Generic.IEnumerable<UploadTask> uploadCollection, string fileName)
            {
                foreach(UploadTask ut in uploadCollection)
                {
                    if(string.Equals(ut.FullName, fileName))
                    {
                        return true;
                    }
                }
                return false;
            }

            // This snapshot of the upload collection is used both for the limit check and for
            // duplicate detection after the dialog closes.
            var uploadCollection = TransferManager.UploadCollection;
            // With MaxUploadTaskCount at 10, a tenth active upload blocks the dialog from opening
            // at all.
            if(uploadCollection.Count >= MaxUploadTaskCount)
            {
                Toast.Show($"已有 {MaxUploadTaskCount} 个正在上传，请稍后再试...", 2048);
                return new JavascriptResponse
                {
                    Success = false,
                    Message = "超过最大上传限制。",
                };
            }
            OpenFileDialog fileDialog = new()
            {
                Multiselect = true,
                AddExtension = true,
                CheckFileExists = true,
                CheckPathExists = true,
                DereferenceLinks = false,
                Title = "上传资料 - 示例课堂",
                Filter = GetFilter(),
                FilterIndex = 1024,
            };
            // The FileOk handler validates the selection and can keep the dialog open, so
            // ShowDialog returns true only for a selection that passed every check.
            fileDialog.FileOk += OpenFileDialog_FileOK;
            var res = fileDialog.ShowDialog(Window.GetWindow(this));
            if(res == true)
            {
                var count = 0;
                fileDialog.FileOk -= OpenFileDialog_FileOK;
                foreach(string file in fileDialog.FileNames)
                {
                    // Files already in the upload list are skipped and counted for the toast, and
                    // the rest start uploading under the page-supplied parent ID.
                    if(Exists(uploadCollection, file))
                    {
                        count++;
                    }
                    else
                    {
                        TransferManager.UploadAsync(upload.ParentID, file);
                    }
                }
                if(count > 0)
                {
                    Toast.Show($"忽略了 {count} 个已经存在于上传列表中的文件！", 2048);
                }
                return new JavascriptResponse { Success = true, Message = "开始上传，请稍后查看..." };
            }
            else
            {
                return new JavascriptResponse { Success = false, Message = "取消上传操作" };
            }
        }

        private void OpenFileDialog_FileOK(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(sender is OpenFileDialog dialog)
            {
                String[]? fileNames = dialog.FileNames;
                Int32 uploadCount = TransferManager.UploadCollection.Count;
                // This is the number of free slots. For example, with 7 uploads running and a
                // maximum of 10, there are 3 free slots, so selecting 4 files cancels the OK
                // click.
                Int32 currentCount = MaxUploadTaskCount - uploadCount;
                if(fileNames.Length > currentCount)
                {
                    // The message depends on whether anything is already uploading.
                    Toast.Show(uploadCount == 0 ? $"最多可选择 {MaxUploadTaskCount} 个！" : $"同时上传限 {MaxUploadTaskCount} 个，已有 {uploadCount} 个正在上传，最多可选择 {currentCount} 个！", 2048);
                    e.Cancel = true;
                    return;
                }

                String[] extensions = new[] { ".lnk", ".url", ".website" };
                String[] images = new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };
                // Files are checked in order, and the first failing file shows its toast and
                // cancels the click, which leaves the dialog open so the user can choose again.
                foreach(var file in fileNames)
                {
                    if(extensions.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase))
                    {
                        Toast.Show("请勿选择快捷方式 (.lnk) 或 Internet 快捷方式 (.url)！", 2048);
                        e.Cancel = true;
                        return;
                    }
                    Int64 length = new FileInfo(file).Length;
                    if(length == 0)
                    {
                        Toast.Show("不允许上传零字节文件，请重新选择...", 2048);
                        e.Cancel = true;
                        return;
                    }
                    // 524288000 bytes is 500 × 1024 × 1024, so a file of exactly 500 MB passes.
                    if(length > 524288000L)
                    {
                        Toast.Show("单文件大小不能大于 500 MB，请重新选择...", 2048);
                        e.Cancel = true;
                        return;
                    }
                    // Image extensions use a tighter limit: 3145728 bytes is 3 × 1024 × 1024. The
                    // extension lists are compared case-insensitively.
                    if(images.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase) && length > 3145728L)
                    {
                        Toast.Show("所选图片最大不能超过 3 MB，请重新选择...", 2048);
                        e.Cancel = true;
                        return;
                    }
                }
            }
        }

        private static object OnGetDownloadCollectionAsync()
        {
            // The collection is copied under its own lock, so the page receives a snapshot rather
            // than the live collection.
            lock(TransferManager.DownloadCollection)
            {
                return TransferManager.DownloadCollection.ToList();
            }
        }

        private static object OnGetUploadCollectionAsync()
        {
            lock(TransferManager.UploadCollection)
            {
                return TransferManager.UploadCollection.ToList();
            }
        }

        private static object OnDownloadControlAsync(TaskControl e)
        {
            lock(TransferManager.DownloadCollection)
            {
                DownloadTask? downloadTask = null;
                // Task IDs are matched case-insensitively, and only the first match is used. An
                // unknown ID changes nothing.
                foreach(DownloadTask task in TransferManager.DownloadCollection)
                {
                    if(string.Equals(task.ID, e.ID, StringComparison.OrdinalIgnoreCase))
                    {
                        downloadTask = task;
                        break;
                    }
                }

                if(downloadTask is not null)
                {
                    String type = e.Type;
                    String fileName = downloadTask.FullName;
                    // The file check runs before every action, including Delete, so a task whose
                    // file is gone cannot be opened, revealed or cancelled here.
                    if(!File.Exists(fileName))
                    {
                        Toast.Show("文件不存在或已被删除！", 2048);
                        return TransferManager.DownloadCollection;
                    }

                    // Type is compared case-insensitively against the TaskControlType member
                    // names. Any other value does nothing, and the page still gets the collection
                    // back.
                    if(string.Equals(type, nameof(TaskControlType.Open), StringComparison.OrdinalIgnoreCase))
                    {
                        Shell.Execute(fileName, true);
                    }
                    else if(string.Equals(type, nameof(TaskControlType.OpenFolder), StringComparison.OrdinalIgnoreCase))
                    {
                        // Opens Explorer with the downloaded file selected.
                        Shell.Execute("explorer", $"/select,\"{fileName}\"", true);
                    }
                    else if(string.Equals(type, nameof(TaskControlType.Delete), StringComparison.OrdinalIgnoreCase))
                    {
                        // The task is cancelled first, and then TransferManager is told to cancel
                        // it.
                        downloadTask.Cancel();
                        TransferManager.Cancel(downloadTask);
                    }
                }
            }
            // Every path returns the live collection, so the page can refresh its list from the
            // reply.
            return TransferManager.DownloadCollection;
        }

        private static object OnUploadControlAsync(TaskControl e)
        {
            lock(TransferManager.UploadCollection)
            {
                UploadTask? uploadTask = null;
                foreach(UploadTask task in TransferManager.UploadCollection)
                {
                    // Works the same way as OnDownloadControlAsync, but for upload tasks, so the
                    // file being checked is the local source file.
                    if(string.Equals(task.ID, e.ID, StringComparison.OrdinalIgnoreCase))
                    {
                        uploadTask = task;
                        break;
                    }
                }

                if(uploadTask is not null)
                {
                    String type = e.Type;
                    String fileName = uploadTask.FullName;
                    if(!System.IO.File.Exists(fileName))
                    {
                        Toast.Show("文件不存在或已被删除！", 2048);
                        return TransferManager.UploadCollection;
                    }

                    if(string.Equals(type, nameof(TaskControlType.Open), StringComparison.OrdinalIgnoreCase))
                    {
                        Shell.Execute(fileName, true);
                    }
                    else if(string.Equals(type, nameof(TaskControlType.OpenFolder), StringComparison.OrdinalIgnoreCase))
                    {
                        Shell.Execute("explorer", $"/select,\"{fileName}\"", true);
                    }
                    else if(string.Equals(type, nameof(TaskControlType.Delete), StringComparison.OrdinalIgnoreCase))
                    {
                        uploadTask.Cancel();
                        TransferManager.Cancel(uploadTask);
                    }
                }
            }
            return TransferManager.UploadCollection;
        }

        private static object OnOpenWebAsync(OpenWeb e)
        {
            // Only absolute http or https URLs are handed to the shell. Anything else is ignored,
            // and the page still receives ValidResponse.
            if(Uri.TryCreate(e.Url, UriKind.Absolute, out Uri? uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Shell.Execute(e.Url, false);
            }
            return ValidResponse;
        }

        private object RefreshAvatar(String url)
        {
            // Blank URLs are ignored, as is the case where the view is not inside a MainWindow.
            if(!string.IsNullOrWhiteSpace(url))
            {
                if(Window.GetWindow(this) is MainWindow main)
                {
                    main.ShowLocalProtofile = url;
                }
            }
            return ValidResponse;
        }

        private Task<JavascriptResponse> GoToAsync(GoTo @goto)
        {
            // Sends the page the GoTo command, carrying the module name and optional data.
            return EvaluateScriptAsync((int)Bs.GoTo, @goto);
        }
        #endregion Private Methods 为 Web 页面提供调用 .Net 方法的接口
        #region Support

        /// <summary>
        /// Builds an OpenFileDialog filter of label|pattern pairs, one per category, followed by a
        /// final 所有 entry that joins every category's patterns. For example, the result starts with
        /// 文档|*.doc;…|图片|*.jpg;…| and ends with 所有|*.doc;…;*.jpg;…;.
        /// </summary>
        private static string? GetFilter()
        {
            StringBuilder builderAll = new(), builderPart = new("所有|");
            Dictionary<String, String> dictionary = new()
        {
            { "文档", "*.doc;*.docx;*.xls;*.xlsx;*.ppt;*.pptx;*.pdf;*.txt" },
            { "图片", "*.jpg;*.jpeg;*.png;*.gif;*.bmp" },
            { "音频", "*.mp3;*.ape;*.ogg;*.wav" },
            { "视频", "*.mov;*.mp4;*.rmvb;*.mkv;*.flv;*.wmv;*.avi;*.mpg" }
        };

            foreach(var part in dictionary)
            {
                builderAll.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}|{1}|", part.Key, part.Value);
                builderPart.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0};", part.Value);
            }
            return builderAll.Append(builderPart).ToString();
        }

        private static void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Refresh is available only while the view is visible. DevTools is registered without
            // this handler.
            e.CanExecute = sender is System.Windows.UIElement element && element.Visibility == Visibility.Visible;
        }

        private static void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var browser = ((ChromiumView)sender).Chromium;
            if(browser != null)
            {
                System.Windows.Input.ICommand command = e.Command;
                if(object.ReferenceEquals(command, DevTools))
                {
                    try
                    {
                        browser.ShowDevTools();
                    }
                    catch(Exception ex)
                    {
                        Log<Logger.Default>.Info("打开 Chromium 开发人员工具时产生异常：", ex);
                    }
                }
                else if(object.ReferenceEquals(command, Refresh))
                {
                    try
                    {
                        // Holding Ctrl makes the reload ignore the cache, so F5 is a normal reload
                        // and Ctrl+F5 is a cache-bypassing reload.
                        browser.Reload((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);
                    }
                    catch(Exception ex)
                    {
                        Log<Logger.Default>.Info("刷新 Chromium 时产生异常：", ex);
                    }
                }
            }
        }
        #endregion Support

        #region Nested Types

        /// <summary>
        /// The object bound into the page. Its webcalljs method is the single entry point the page
        /// uses to reach OnExecuteAsync.
        /// </summary>
        private sealed class JavaScriptHandler
        {
            public JavaScriptHandler(Func<int, object, object> executeAsync)
            {
                this.executeAsync = executeAsync;
            }

            private Func<int, object, object> executeAsync;

            public object webcalljs(int command, object e) => executeAsync(command, e);
        }

        private class Switchable : IDisposable
        {
            public static readonly object SyncRoot = new object();

            public static bool IsSwitching { get; private set; }

            public Switchable() => IsSwitching = true;

            /// <summary>
            /// IsSwitching is one static flag, not a counter, so it goes back to false as soon as
            /// any scope is disposed.
            /// </summary>
            void IDisposable.Dispose() => IsSwitching = false;
        }

        /// <summary>
        /// This is the payload both for page-to-app SwitchTo and for app-to-page GoTo. Module is
        /// the feature enum's name, and a null Data is left out when serializing.
        /// </summary>
        [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore), DebuggerDisplay("Module: {Module}, Data: {Data}")]
        private sealed class GoTo
        {
            [JsonProperty("module")]
            public String Module { get; private set; }

            [JsonProperty("data")]
            public Object? Data { get; private set; }

            /// <summary>
            /// Lets Json.NET create instances when converting the page's SwitchTo payload.
            /// </summary>
            [JsonConstructor]
            private GoTo() { }

            public GoTo(Features feature, Object? data = null)
            {
                Module = $"{feature}";
                Data = data;
            }
        }

        [DebuggerDisplay("Name: {Name}, Key: {Key}")]
        private struct Download
        {
            [JsonProperty("name")]
            public String Name { get; private set; }

            /// <summary>
            /// The JSON "url" value is handed to TransferManager.DownloadAsync as the transfer key.
            /// </summary>
            [JsonProperty("url")]
            public String Key { get; private set; }
        }

        [DebuggerDisplay("ParentID: {ParentID}, Level: {Level}")]
        private struct Upload
        {
            /// <summary>
            /// The JSON "pid" value is the parent ID that new uploads are placed under. Level is
            /// deserialized but not used in this class.
            /// </summary>
            [JsonProperty("pid")]
            public String ParentID { get; private set; }

            [JsonProperty("level")]
            public String Level { get; private set; }
        }

        [DebuggerDisplay("ID: {ID}, Type: {Type}")]
        private struct TaskControl
        {
            [JsonProperty("id")]
            public String ID { get; private set; }

            /// <summary>
            /// Holds the name of a TaskControlType member (Open, OpenFolder or Delete), compared
            /// case-insensitively.
            /// </summary>
            [JsonProperty("type")]
            public String Type { get; private set; }
        }

        [DebuggerDisplay("Url: {Url}")]
        private struct OpenWeb
        {
            [JsonProperty("url")]
            public String Url { get; private set; }
        }
        #endregion Nested Types
        #region Support

        /// <summary>
        /// This limit is shared by the pre-dialog check in OnUploadAsync and the slot calculation
        /// in OpenFileDialog_FileOK.
        /// </summary>
        private const int MaxUploadTaskCount = 10;
        /// <summary>
        /// Before any ChromiumView has been constructed this field is null, so the static Reload
        /// and GoToAsync have no view to work on.
        /// </summary>
        private static ChromiumView view;
        #endregion Support

        public static readonly RoutedCommand DevTools = new("DevTools", typeof(ChromiumView), new InputGestureCollection(new[]
        {
            new KeyGesture(Key.F12)
        }));

        /// <summary>
        /// Both plain F5 and Ctrl+F5 trigger Refresh, and OnExecuted reads the Ctrl modifier to
        /// decide whether to ignore the cache.
        /// </summary>
        public static readonly RoutedCommand Refresh = new("Refresh", typeof(ChromiumView), new InputGestureCollection(new[]
        {
            new KeyGesture(Key.F5),
            new KeyGesture(Key.F5, ModifierKeys.Control)
        }));

        #region Static Constructors

        static ChromiumView()
        {
            // Class-level bindings let F12 and F5 work on every ChromiumView without per-instance
            // CommandBindings.
            CommandManager.RegisterClassCommandBinding(typeof(ChromiumView), new CommandBinding(DevTools, OnExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(ChromiumView), new CommandBinding(Refresh, OnExecuted, CanExecute));
        }

        #endregion Static Constructors

        #region Support

        /// <summary>
        /// A single shared instance is returned for every simple success reply.
        /// </summary>
        private static readonly JavascriptResponse ValidResponse = new() { Success = true };

        public static void Reload()
        {
            view.Chromium.Reload();
        }

        public static Task<JavascriptResponse> GoToAsync(Features feature, object? data = null)
        {
            // Lets code outside the view navigate the page to a feature, using the most recently
            // constructed view.
            return view.GoToAsync(new GoTo(feature, data));
        }
        #endregion Support
    }
}
