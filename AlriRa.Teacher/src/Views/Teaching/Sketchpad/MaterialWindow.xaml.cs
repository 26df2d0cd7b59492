/*
 * Hosts a modal Chromium page for choosing teaching material and bridges calls both ways. The page
 * calls webcalljs on the object registered as boundObject, and OnExecuteAsync routes each numeric
 * command to a handler, wrapping results and exceptions in a JavascriptResponse. The window in
 * turn pushes token changes to the page's cefcalljs function. When the page opens a file, its
 * preview is fetched, turned into a data URL and stored; setting DialogResult then closes the
 * dialog so ShowDialog can return that URL. F12 opens developer tools and F5 reloads.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CefSharp;
using AlriRa.Teacher.Net.Http;
using AlriRa.Windows.Controls;
using AlriRa.Windows.Input;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlriRa.Teacher.Views.Teaching.Sketchpad
{
    using Logger = global::AlriRa.Logger.Log<global::AlriRa.Logger.Default>;

    /// <summary>
    /// 素材窗体
    /// </summary>
    public sealed partial class MaterialWindow : Window
    {
        /// <summary>
        /// 获取地址
        /// </summary>
        public string Address => $"{AppSettings.Teacher}/#/fileEditorForLive";

        public ICommand Closable => new RelayCommand(Close);

        /// <summary>
        /// Holds the data URL of the opened file; it stays null unless OnOpenAsync succeeds, and
        /// ShowDialog returns it.
        /// </summary>
        private string result;

        public static readonly RoutedCommand DevTools = new("DevTools", typeof(MaterialWindow), new InputGestureCollection(new[] { new KeyGesture(Key.F12) }));
        public static readonly RoutedCommand Refresh = new("Refresh", typeof(MaterialWindow), new InputGestureCollection(new[] { new KeyGesture(Key.F5), new KeyGesture(Key.F5, ModifierKeys.Control) }));

        static MaterialWindow()
        {
            // Class bindings make every instance handle both commands through the shared static
            // OnExecuted, which receives the window as sender.
            CommandManager.RegisterClassCommandBinding(typeof(MaterialWindow), new(DevTools, OnExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MaterialWindow), new(Refresh, OnExecuted));
        }

        /// <summary>
        /// 初始化<see cref="MaterialWindow"/>类的新实例
        /// </summary>
        /// <param name="owner">窗体的所有者窗体</param>
        public MaterialWindow(Window owner)
        {
            InitializeComponent();
            // The settings object outlives the window, so this handler is removed in OnClosed;
            // otherwise the settings would keep referencing the closed window.
            Properties.Settings.Default.PropertyChanged += Default_PropertyChanged;
            DataContext = this;
            Owner = owner;
        }

        /// <summary>
        /// 在派生类中重写时，在模板生成的树中应用自定义逻辑
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Exposes the handler to the page as boundObject; page calls arrive in OnExecuteAsync.
            Chromium.ReregisterAsyncJsObject("boundObject", new JavaScriptHandler(OnExecuteAsync));
            base.OnApplyTemplate();
        }

        /// <summary>
        /// 用户按下鼠标主键时引发
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Only a press on DragGrip starts dragging; exceptions from DragMove are discarded and
            // the base handler still runs.
            try { if (e.OriginalSource == DragGrip) DragMove(); }
            catch (Exception) { /* 可不做任何处理 */ }
            finally { base.OnMouseLeftButtonDown(e); }
        }

        /// <summary>
        /// 窗体关闭时引发
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            Properties.Settings.Default.PropertyChanged -= Default_PropertyChanged;
            base.OnClosed(e);
        }

        private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a Token change is pushed, as command 0 with the current scheme and value, the
            // same data the page can pull with command 0.
            if (e.PropertyName == nameof(Properties.Settings.Default.Token)) EvaluateScriptAsync(0, new { scheme = Properties.Settings.Default.TokenScheme, value = Properties.Settings.Default.Token });
        }

        private Task<JavascriptResponse> EvaluateScriptAsync(int command, object e)
        {
            // Before the main frame can run script, a failed response is returned without calling
            // the page, so that push is dropped.
            if (!Chromium.CanExecuteJavascriptInMainFrame) return Task.FromResult(new JavascriptResponse { Success = false, Message = "尚未初始化" });
            // The page function cefcalljs receives the command number and the argument serialized
            // as a JSON string.
            return Chromium.EvaluateScriptAsync("cefcalljs", command, JsonConvert.SerializeObject(e));
        }

#region Chromium 调用列表
#nullable enable
        /// <summary>
        /// JavaScript 调用管理
        /// </summary>
        private sealed class JavaScriptHandler
        {
            private Func<int, object?, object?> executeAsync;

            public JavaScriptHandler(Func<int, object?, object?> executeAsync)
            {
                this.executeAsync = executeAsync;
            }

            public object? webcalljs(int command, object? e) => executeAsync(command, e);
        }
        private object? OnExecuteAsync(int command, object? e)
        {
            // Command 0 reads the token without the UI thread. Commands 10, 11 and 12 convert
            // their argument and run on the UI thread, with 10 substituting an empty string when
            // no argument comes. Any other number returns null to the page.
            return command switch
            {
                0 => ExecuteAsync(GetTokenAsync, false),
                10 => ExecuteAsync<string>(e ?? string.Empty, Authentication.Unauthorized, true),
                11 => ExecuteAsync<string>(e, Authentication.InvalidateToken, true),
                12 => ExecuteAsync<FileInfo[]?>(e, OnOpenAsync, true),
                _ => null
            };
        }

        private object ExecuteAsync<T>(object? e, Action<T> action, bool uiAccess)
        {
            try
            {
                // A null argument makes FromObject throw; the action overload then reports the
                // failure to the page.
                var result = JToken.FromObject(e!).ToObject<T>();
                // Dispatcher.Invoke runs the action synchronously on the window's thread.
                // OnOpenAsync is async void, so it returns at its first await and Success only
                // means the request began.
                if (uiAccess) Dispatcher.Invoke(action, result);
                else action(result);
            }
            catch (Exception exception)
            {
                return new JavascriptResponse { Success = false, Message = "异常", Result = exception.Message };
            }
            // Success is reported only when conversion and the action completed.
            return new JavascriptResponse { Success = true };
        }

        private object ExecuteAsync<T>(object? e, Func<T, object?> func, bool uiAccess)
        {
            try
            {
                var result = JToken.FromObject(e!).ToObject<T>();
                // The function's own value goes back to the page; any exception becomes a failed
                // response carrying the message.
                return uiAccess ? Dispatcher.Invoke(func, result) : func(result);
            }
            catch (Exception exception)
            {
                return new JavascriptResponse { Success = false, Message = "异常", Result = exception.Message };
            }
        }

        private object? ExecuteAsync(Func<object?> func, bool uiAccess)
        {
            try
            {
                // Unlike the typed overloads, this one logs failures and returns null instead of a
                // failed response.
                return uiAccess ? Dispatcher.Invoke(func) : func();
            }
            catch (Exception exception)
            {
                Logger.Warn("处理来自 Chromium 调用时产生异常：", exception);
                return null;
            }
        }

#region command 类型积分
        /// <summary>
        /// 获取登录令牌
        /// </summary>
        /// <returns>当前用户的登录令牌（已编码）</returns>
        private static object? GetTokenAsync()
        {
            return new { value = Properties.Settings.Default.Token, scheme = Properties.Settings.Default.TokenScheme };
        }
        /// <summary>
        /// 打开课件时引发
        /// </summary>
        private async void OnOpenAsync(FileInfo[]? files)
        {
            // Only the first file is used; a null or empty list does nothing.
            if (files?.FirstOrDefault() is FileInfo fileInfo)
            {
                try
                {
                    // ConfigureAwait(true) resumes on the window's thread, which setting
                    // DialogResult below requires.
                    var result = await App.Gateway.PostAsync(URLs.Exercises.Preview, new {
                        type = "embedded",
                        objectName = fileInfo.Name,
                        objectType = fileInfo.FileType,
                        objectKey = fileInfo.ObjectKey
                    }.ToStringContent(), DeserializeToDataURLs).ConfigureAwait(true);
                    if (result is not null)
                    {
                        this.result = result;
                        // Setting DialogResult on the modal window closes it, ending ShowDialog
                        // with result already stored.
                        DialogResult = true;
                        return;
                    }
                }
                catch (Exception exception)
                {
                    Logger.Warn($"预览“{fileInfo.ObjectKey}”时产生异常：", exception);
                }
                // Reached when the preview yields null or throws; the window stays open for
                // another try.
                Toast.Show($"未能打开“{fileInfo.Name}”文件，请稍后重试...");
            }
        }
        private static void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The type test also skips both commands when the browser is missing.
            if (((MaterialWindow)sender).Chromium is IWebBrowser chromium)
            {
                var command = e.Command;
                if (command == DevTools)
                {
                    try { chromium.ShowDevTools(); }
                    catch (Exception exception)
                    {
                        Logger.Info("打开 Chromium 开发人员工具时产生异常：", exception);
                    }
                }
                else if (command == Refresh)
                {
                    // Holding Ctrl (Ctrl+F5) reloads while ignoring the cache.
                    try { chromium.Reload((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control); }
                    catch (Exception exception)
                    {
                        Logger.Info("刷新 Chromium 时产生异常：", exception);
                    }
                }
            }
        }
        /// <summary>
        /// 将内容序列化为 Base64 编码
        /// </summary>
        private static string DeserializeToDataURLs(string json) => $"data:text/html;base64,{json.ToBase64String()}";
        /// <summary>
        /// 文件信息
        /// </summary>
        private sealed class FileInfo
        {
            /// <summary>
            /// 获取编号
            /// </summary>
            [JsonProperty("id")]
            public string ID { get; private set; }

            /// <summary>
            /// 获取文件存储键
            /// </summary>
            [JsonProperty("url")]
            public string ObjectKey { get; private set; }

            /// <summary>
            /// 获取文件名
            /// </summary>
            [JsonProperty("name")]
            public string Name { get; private set; }

            /// <summary>
            /// 获取名文件的 Internet 媒体类型
            /// </summary>
            [JsonProperty("fileType")]
            public string FileType { get; private set; }
        }
#endregion
        #endregion

        /// <summary>
        /// 显示素材管理窗体
        /// </summary>
        /// <param name="owner">窗体的所有者窗体</param>
        public static string? ShowDialog(Window owner)
        {
            var materialWindow = new MaterialWindow(owner);
            // Blocks until the window closes; result is null unless a file was opened.
            materialWindow.ShowDialog();
            return materialWindow.result;
        }
    }
}
