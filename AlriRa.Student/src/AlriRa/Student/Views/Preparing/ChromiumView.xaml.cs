/*
 * Hosts a Chromium web page and bridges it with the main window in both directions. The page calls
 * webcalljs on an object registered as boundObject, and OnExecuteAsync routes the numeric command
 * to a handler, converting the payload to the handler's type and, for some commands, running it on
 * the UI thread. Calls into the page go through EvaluateScriptAsync, which invokes the page's
 * cefcalljs with a command number and a JSON string. Sidebar changes navigate the page and page
 * requests select a sidebar, while Switchable stops the second from echoing back as the first. The
 * static members act on the most recently constructed instance.
 */
using CefSharp;
using CefSharp.Wpf;
using AlriRa.Diagnostics;
using AlriRa.Net.Gateways;
using AlriRa.Student.Models.Preparing;
using AlriRa.Student.Net.Http;
using AlriRa.Student.Views.Lessoning;
using AlriRa.Student.Windows.Controls;
using AlriRa.Student.Windows.Views;
using AlriRa.Windows.Controls;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Input;
using static AlriRa.Student.Models.Preparing.RoomInfo;
using JsonException = Newtonsoft.Json.JsonException;

namespace AlriRa.Student.Views.Preparing
{
    /// <summary>
    /// ChromiumView.xaml 的交互逻辑
    /// </summary>
    public sealed partial class ChromiumView : ModuleBase
    {
        /// <summary>
        /// Class-level bindings send both the DevTools and Refresh commands to OnExecuted for every
        /// instance of the view.
        /// </summary>
        static ChromiumView()
        {
            CommandManager.RegisterClassCommandBinding(typeof(ChromiumView), new CommandBinding(DevTools, OnExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(ChromiumView), new CommandBinding(Refresh, OnExecuted));
        }

        /// <summary>
        /// Marks a sidebar change that the page requested: constructing sets the static IsSwitching
        /// flag and disposing clears it. While the flag is set, OnSelectedSidebarChanged does not
        /// send the change back to the page.
        /// </summary>
        private class Switchable : IDisposable
        {
            public static readonly object SyncRoot = new();
            public static bool IsSwitching { get; private set; }

            public Switchable() => IsSwitching = true;

            void IDisposable.Dispose() => IsSwitching = false;
        }

        /// <summary>
        /// The object exposed to the page. webcalljs is the name the page calls, so renaming it
        /// changes the JavaScript-visible API. Each call is handed to the delegate given at
        /// construction.
        /// </summary>
        private sealed class JavaScriptHandler
        {
            private Func<int, object, object> executeAsync;

            public JavaScriptHandler(Func<int, object, object> executeAsync) => this.executeAsync = executeAsync;

            public object webcalljs(int command, object e) => this.executeAsync(command, e);
        }

        /// <summary>
        /// A navigation message for the page: a module name plus optional data. Null properties are
        /// left out when serialized, so GoTo("Curriculum") becomes {"module":"Curriculum"}.
        /// </summary>
        [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
        private sealed class GoTo
        {
            [JsonProperty(@"module")]
            public string Module { get; private set; }

            [JsonProperty(@"data")]
            public object Data { get; private set; }

            [JsonConstructor]
            public GoTo()
            {
            }

            public GoTo(string module)
            {
                this.Module = module;
            }
            /// <summary>
            /// Maps a numeric type to a module name; for example, 2 becomes Examination. A type
            /// outside 0 to 3 throws InvalidOperationException from this constructor.
            /// </summary>
            public GoTo(int type, object data) => (this.Module, this.Data) = (GetModule(type), data);
            private static string GetModule(int type)
            {
                switch (type)
                {
                    case 0:
                        return @"Calendar";
                    case 1:
                        return @"Curriculum";
                    case 2:
                        return @"Examination";
                    case 3:
                        return @"Material";
                    default:
                        throw new System.InvalidOperationException();
                }
            }
        }
        /// <summary>
        /// Reloads the page of the most recently constructed ChromiumView. A view must have been
        /// constructed first, because chromiumView is null until then.
        /// </summary>
        public static void Reload()
        {
            chromiumView.Chromium.Reload();
        }
        /// <summary>
        /// Asks that same instance's page to show the module for type, sending command 1. An
        /// unmapped type throws before any task is returned.
        /// </summary>
        public static Task<JavascriptResponse> GoToAsync(int type, object data = null)
        {
            return chromiumView.GoToAsync(new GoTo(type, data));
        }
        /// <summary>
        /// Set by each constructor, so the static members above always target the latest instance.
        /// </summary>
        private static ChromiumView chromiumView;

        private struct OpenWeb
        {
            [JsonProperty("url")]
            public string Url { get; private set; }
        }
        /// <summary>
        /// Shared success reply, returned by handlers that have nothing else to report.
        /// </summary>
        private static readonly JavascriptResponse ValidResponse = new()
        {
            Success = true,
            Message = "成功"
        };

        public static readonly RoutedCommand DevTools = new(nameof(DevTools), typeof(ChromiumView), new InputGestureCollection
        {
            new KeyGesture(Key.F12)
        });

        /// <summary>
        /// F5 reloads normally and Ctrl+F5 reloads ignoring the cache; OnExecuted reads the Control
        /// modifier to tell them apart.
        /// </summary>
        public static readonly RoutedCommand Refresh = new(nameof(Refresh), typeof(ChromiumView), new InputGestureCollection
        {
            new KeyGesture(Key.F5),
            new KeyGesture(Key.F5, ModifierKeys.Control)
        });

        /// <summary>
        /// The page address is computed once per instance; the current tick count in the query
        /// makes it differ on every construction.
        /// </summary>
        public string Address { get; } = $"{AppSettings.Student}/#/courseList?t={DateTime.Now.Ticks}";

        /// <summary>
        /// The four names are the sidebar texts for which ModuleBase keeps this view visible.
        /// </summary>
        public ChromiumView() : base(@"课历", @"课程", @"检测", @"资料")
        {
            this.InitializeComponent();
            chromiumView = this;
            this.DataContext = this;
            Properties.Settings.Default.PropertyChanged += Settings_PropertyChanged;
        }

        public override void OnApplyTemplate()
        {
            // Registration happens before base.OnApplyTemplate, which binds SelectedSidebar to the
            // containing window.
            this.Chromium.ReregisterAsyncJsObject
            (
                "boundObject",
                new JavaScriptHandler(OnExecuteAsync)
            );

            base.OnApplyTemplate();
        }

        protected override async void OnSelectedSidebarChanged(Sidebar oldValue, Sidebar newValue)
        {
            // Sidebar selections made in the window navigate the page to the sidebar's string
            // anchor. Selections the page itself requested are skipped while Switchable is active.
            if (newValue is not null &&
                    newValue.Anchor is string anchor &&
                    !Switchable.IsSwitching)
            {
                await this.GoToAsync(new GoTo(anchor)).ConfigureAwait(true);
            }
            // The base call, which shows or hides this view, runs only after the page navigation
            // above has been awaited.
            base.OnSelectedSidebarChanged(oldValue, newValue);
        }

        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Pushes the current token to the page as command 0 whenever the Token setting
            // changes.
            if (e.PropertyName == @"Token")
            {
                this.EvaluateScriptAsync(0, AuthorizationProvider.GetToken());
            }
        }

        public Task<JavascriptResponse> EvaluateScriptAsync(int command, object e)
        {
            // Until the main frame can run script, a failed response is returned instead of
            // calling into the page.
            if (!this.Chromium.CanExecuteJavascriptInMainFrame)
            {
                return Task.FromResult(new JavascriptResponse
                {
                    Success = false,
                    Message = @"尚未初始化"
                });
            }
            // The payload is serialized to a JSON string first, so cefcalljs always receives text;
            // for example, command 1 arrives with {"module":"Material"}.
            return this.Chromium.EvaluateScriptAsync(@"cefcalljs", command, JsonConvert.SerializeObject(e));
        }

        /// <summary>
        /// Dispatches page calls by command number. Command 0 returns the token off the UI thread;
        /// 1 switches module and 2 opens a lesson, both on the UI thread; 9 opens a URL; 10 and 11
        /// forward a string to AuthorizationProvider. Any other number returns null.
        /// </summary>
        private object OnExecuteAsync(int command, object e) => command switch
        {
            0 => ExecuteAsync(AuthorizationProvider.GetToken, false),
            1 => ExecuteAsync<GoTo>(e, OnSwitchToAsync, true),
            2 => ExecuteAsync<LessonInfo>(e, OnLessoningAsync, true),
            9 => ExecuteAsync<OpenWeb>(e, OnOpenWebAsync, false),
            10 => ExecuteAsync<string>(e ?? string.Empty, AuthorizationProvider.Unauthorized, true),
            11 => ExecuteAsync<string>(e, AuthorizationProvider.Invalidate, true),
            _ => null,
        };

        /// <summary>
        /// Converts the payload through a JToken into T and runs the action, on the dispatcher when
        /// uiAccess is set. Any exception from the conversion or the action is discarded, and
        /// ValidResponse is still returned.
        /// </summary>
        private object ExecuteAsync<T>(object e, Action<T> action, bool uiAccess)
        {
            try
            {
                T did = JToken.FromObject(e).ToObject<T>();
                if (uiAccess)
                {
                    this.Dispatcher.Invoke(action, did);
                }
                else
                {
                    action(did);
                }
            }
            catch (Exception)
            {
            }
            return ValidResponse;
        }

        /// <summary>
        /// Uses the same conversion but returns the function's own result, and a failure becomes an
        /// unsuccessful response carrying the exception message. For OnLessoningAsync the result is
        /// the Task itself, since Dispatcher.Invoke returns once that method reaches its first
        /// pending await.
        /// </summary>
        private object ExecuteAsync<T>(object e, Func<T, object> func, bool uiAccess)
        {
            try
            {
                T did = JToken.FromObject(e).ToObject<T>();
                return uiAccess ? Dispatcher.Invoke(func, did) : func(did);
            }
            catch (Exception exception)
            {
                return new JavascriptResponse
                {
                    Success = false,
                    Message = @"异常",
                    Result = exception.Message
                };
            }
        }

        /// <summary>
        /// Used for the token request: an exception is logged as a warning and the page receives
        /// null.
        /// </summary>
        private object ExecuteAsync(Func<object> func, bool uiAccess)
        {
            try
            {
                return uiAccess ? Dispatcher.Invoke(func) : func();
            }
            catch (Exception exception)
            {
                Logger.Log<Logger.Default>.Warn("处理来自 Chromium 调用时产生异常：", exception);
                return null;
            }
        }

        /// <summary>
        /// Selects each sidebar whose anchor equals the requested module, inside the lock and with
        /// IsSwitching set, so the selection is not sent back to the page. With no match, or
        /// outside a MainWindow, nothing changes and success is still returned.
        /// </summary>
        private object OnSwitchToAsync(GoTo @goto)
        {
            var module = @goto.Module;
            if (Window.GetWindow(this) is MainWindow mainWindow)
            {
                foreach (var sidebar in mainWindow.Sidebars)
                {
                    if (sidebar.Anchor == module)
                    {
                        lock (Switchable.SyncRoot)
                        using (new Switchable())
                        {
                            mainWindow.SetCurrentValue(MainWindow.SelectedSidebarProperty, sidebar);
                        }
                    }
                }
            }
            return ValidResponse;
        }

        /// <summary>
        /// A static gate shared by all instances: it holds 1 while a lesson request is being
        /// handled and 0 otherwise.
        /// </summary>
        private static int querying;

        private async Task<object> OnLessoningAsync(LessonInfo lessonInfo)
        {
            if (lessonInfo is null)
            {
                return new JavascriptResponse()
                {
                    Success = false,
                    Message = @"参数错误",
                    Result = lessonInfo
                };
            }
            // Exchange sets the gate and returns its previous value, so only a caller that found 0
            // proceeds. The gate goes back to 0 only after the awaited requests below finish.
            if (Interlocked.Exchange(ref querying, 1) == 0)
            {
                // With a live window already open, a request for the same lesson restores it, and
                // a different lesson only shows a message. No second window is opened.
                if (Application.Current.Windows.OfType<LiveWindow>().FirstOrDefault() is LiveWindow liveWindow)
                {
                    if (liveWindow.LessonInfo is not null)
                    {
                        if (liveWindow.LessonInfo.LessonId == lessonInfo.LessonId)
                        {
                            liveWindow.Restore();
                        }
                        else
                        {
                            Toast.Show("已有听课教室在运行中，请关闭当前教室后重试...");
                        }

                    }
                }
                else if (lessonInfo.Type == 0)
                {
                    // Without a live window, only type 0 enters a room, and the server must accept
                    // the entry before the window opens.
                    var enterRoom = await GatewayFactory.PostAsync<bool>(URLs.Live.EnterRoom, new { liveId = lessonInfo.LessonId, source = "window" }).ConfigureAwait(true);
                    if (enterRoom.IsSuccess)
                    {
                        // The detail request only refreshes LiveType; if it fails, the window
                        // still opens with the LiveType the page sent.
                        var detail = await GatewayFactory.GetAsync<LessonInfo>(URLs.Course.QueryLessonDetailById + $"?lessonId={lessonInfo.LessonId}&showTestings=0&showResources=0").ConfigureAwait(true);
                        if (detail.IsSuccess && detail.Data is not null)
                        {
                            lessonInfo.LiveType = detail.Data.LiveType;
                        }
                        new LiveWindow(lessonInfo).Show();
                    }
                    else
                    {
                        Toast.Show(enterRoom.Message);
                    }
                }
                Interlocked.Exchange(ref querying, 0);
            }
            else
            {
                Toast.Show("请勿重复操作");
            }
            // Every non-null request ends with a success reply, including the duplicate and
            // already-running cases.
            return new JavascriptResponse()
            {
                Success = true,
                Message = @"已完成"
            };
        }

        /// <summary>
        /// Hands the page's url to Shell.Execute and reports success.
        /// </summary>
        private static object OnOpenWebAsync(OpenWeb e)
        {
            Shell.Execute(e.Url, true);
            return ValidResponse;
        }

        /// <summary>
        /// Sends a GoTo to the page as command 1.
        /// </summary>
        private Task<JavascriptResponse> GoToAsync(GoTo @goto)
        {
            return this.EvaluateScriptAsync(1, @goto);
        }

        /// <summary>
        /// Runs for both class-bound commands. A view without a Chromium control does nothing, and
        /// exceptions from the browser are logged at Info level rather than thrown.
        /// </summary>
        private static void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (((ChromiumView)sender).Chromium is { } chromum)
            {
                var command = e.Command;
                if (command == DevTools)
                {
                    try
                    {
                        chromum.ShowDevTools();
                    }
                    catch (Exception exception)
                    {
                        Logger.Log<Logger.Default>.Info("打开 Chromium 开发人员工具时产生异常：", exception);
                    }
                }
                else if (command == Refresh)
                {
                    try
                    {
                        chromum.Reload((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);
                    }
                    catch (Exception exception)
                    {
                        Logger.Log<Logger.Default>.Info("刷新 Chromium 时产生异常：", exception);
                    }
                }
            }
        }
    }
}
