/*
 * Hosts the main shell window: a sidebar of four sections, a personal-center panel shown when no
 * section is selected, a ChromiumView and a snackbar, all bound with the window itself as
 * DataContext. Selecting a section goes through the SelectedSidebar dependency property, whose
 * change callback toggles the personal panel and clears that section's new-message flag. Incoming
 * C2C messages set the flag on 消息 while it is not selected. Class-level command bindings send
 * DevTools and Head to OnExecuted. DevTools copies the log file to the clipboard and flashes an
 * overlay, while Head fetches the user's base info into the shared UserInfo and the
 * personal-center view model. Closing hides the window instead of destroying it.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using AlriRa.Net;
using AlriRa.QCloud.TIM;
using AlriRa.Teacher.Models;
using AlriRa.Teacher.Net;
using AlriRa.Teacher.Net.Http;
using AlriRa.Teacher.ViewModels.PersonalCenter;
using AlriRa.Teacher;
using AlriRa.Teacher.Views.Preparing;
using AlriRa.Windows;
using AlriRa.Windows.Controls;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using static System.Environment;
using static System.Net.IPAddress;
using static System.Net.NetworkInformation.NetworkInterfaceType;
using Color = System.Windows.Media.Color;
using System.Windows.Controls;
using ChangePasswordDialog = AlriRa.Teacher.Views.LoginRegister.ChangePasswordDialog;
using Button = System.Windows.Controls.Button;
using WF = System.Windows.Forms;

namespace AlriRa.Teacher
{
    /// <summary>
    /// Implements IComponentConnector so the XAML loader can hand named elements and the Loaded
    /// handler to Connect.
    /// </summary>
    public sealed class MainWindow : ChromeWindow, System.Windows.Markup.IComponentConnector
    {

        #region 依赖属性

        /// <summary>
        /// 当前选中侧边栏
        /// </summary>
        public static readonly DependencyProperty SelectedSidebarProperty
            = DependencyProperty.Register(nameof(SelectedSidebar), typeof(Sidebar), typeof(MainWindow), new PropertyMetadata(null, OnSelectedSidebarChanged));

        #endregion

        #region 命令

        /// <summary>
        /// 开发者工具
        /// </summary>
        public static readonly RoutedCommand DevTools = new RoutedCommand(nameof(DevTools), typeof(MainWindow));

        /// <summary>
        /// 转到
        /// </summary>
        public static readonly RoutedCommand GoTo = new RoutedCommand(nameof(GoTo), typeof(MainWindow));


        /// <summary>
        /// 头部图片
        /// </summary>
        public static readonly RoutedCommand Head = new RoutedCommand(nameof(Head), typeof(MainWindow));

        /// <summary>
        /// 更多按钮
        /// </summary>
        public static readonly RoutedCommand More = new RoutedCommand(nameof(More), typeof(MainWindow));


        #endregion

        #region 界面元素

        /// <summary>
        /// These fields are set by Connect while the XAML loads and stay null until
        /// InitializeComponent has run.
        /// </summary>
        internal Button hb;
        internal AlriRa.Teacher.Views.Preparing.ChromiumView ChromiumView;
        internal AlriRa.Teacher.Views.Preparing.PersonalCenter Personal;
        internal MaterialDesignThemes.Wpf.Snackbar Snackbar;
        private bool _contentLoaded;

        #endregion

        #region 属性

        /// <summary>
        /// 获取非生产环境下显示的版本信息
        /// </summary>
        public string Subtitle
        {
            get
            {
                // Returns null in production so no subtitle shows. Elsewhere it builds
                // "v{informational version}, {description} @{environment}", leaving a part empty
                // when its attribute is missing.
                if (AppSettings.IsProduction)
                    return null;

                var assembly = GetType().Assembly;
                var description = assembly.GetCustomAttribute<AssemblyDescriptionAttribute>();
                var version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();

                return $"v{version?.InformationalVersion}, {description?.Description} @{AppSettings.Environment}";
            }
        }

        /// <summary>
        /// 获取所有侧边栏列表
        /// </summary>
        public ReadOnlyCollection<Sidebar> Sidebars { get; } = new ReadOnlyCollection<Sidebar>(new[]
        {
            new Sidebar(Features.Calendar, "课历"),
            new Sidebar(Features.Message, "消息"),
            new Sidebar(Features.School, "学堂"),
            new Sidebar(Features.Material, "资料"),
        });

        /// <summary>
        /// 当前选中的侧边栏
        /// </summary>
        public Sidebar SelectedSidebar
        {
            get => (Sidebar)GetValue(SelectedSidebarProperty);
            set
            {
                // Equal values are ignored. SetValue fires the dependency property's change
                // callback for a real change, and OnPropertyChanged then notifies bindings on the
                // CLR property.
                if (Equals(SelectedSidebar, value))
                    return;

                SetValue(SelectedSidebarProperty, value);
                OnPropertyChanged();
            }
        }
        
        private bool isPersonalCenterOpen;
        /// <summary>
        /// 个人中心是否处于打开状态
        /// </summary>
        public bool IsPersonalCenterOpen 
        {
            get => isPersonalCenterOpen;
            // The setter is private, so outside code can only read this flag; setting the current
            // value raises no notification.
            private set 
            {
                if (isPersonalCenterOpen == value)
                    return;
                isPersonalCenterOpen = value;
                OnPropertyChanged();
            }
        }

        private string showLocalProtofile;
        /// <summary>
        /// 本地展示
        /// </summary>
        public string ShowLocalProtofile
        {
            get => showLocalProtofile;
            set
            {
                // Ordinal comparison, so a value that differs only by case still counts as a
                // change.
                if (string.Equals(showLocalProtofile, value, StringComparison.Ordinal))
                    return;

                showLocalProtofile = value;
                OnPropertyChanged();
            }
        }

        private string wrongInfo;
        /// <summary>
        /// 报错时所在位置的信息
        /// </summary>
        public string WrongInfo
        {
            get => wrongInfo;
            set 
            {
                if (string.Equals(wrongInfo, value, StringComparison.Ordinal))
                {
                    return;
                }

                wrongInfo = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// 静态构造函数，注册命令绑定
        /// </summary>
        static MainWindow()
        {
            // Class bindings apply to every MainWindow instance. DevTools, Head and More all go to
            // OnExecuted, which picks the action by comparing the command.
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(DevTools, OnExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(Head, OnExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(More, OnExecuted));
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public MainWindow()
        {
            // InitializeComponent comes first so Personal exists before the selection below fires
            // the change callback that reads it.
            InitializeComponent();
            DataContext = this;
            // The window opens on 学堂 (index 2), which also collapses the personal-center panel.
            SelectedSidebar = Sidebars[2];
            // A notice (a C2C message; group messages are a class's chat) marks 消息 unless it is shown.
            TIManager.MessageReceived += (_, e) =>
            {
                // A batch with only group messages changes nothing. SelectedSidebar is a
                // dependency property and must be read on the window's thread, so the comparison
                // runs inside BeginInvoke. If 消息 is already selected, its flag is set to false.
                if (e.Any(message => message.ConvType == ConvType.C2C))
                    Dispatcher.BeginInvoke(new Action(() => Sidebars[1].HasNewMsg = SelectedSidebar != Sidebars[1]));
            };
        }

        #endregion

        #region 重写方法

        /// <summary>
        /// 窗口关闭事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is always cancelled and the window only hidden, so the same instance, its
            // state and its ChromiumView stay alive for a later Show.
            e.Cancel = true;
            Hide();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Hides the tray icon whenever the window does get closed.
            TrayIt.Hide();
            base.OnClosed(e);
        }
        #endregion
        
        #region 事件

        /// <summary>
        /// 窗口加载完
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Maximizes after load, then starts the avatar request without awaiting it, so the
            // dialog below can open while the request runs.
            WindowState = WindowState.Maximized;
            GetAvatarUrl();
            // The dialog opens only when the AppContext switch exists and is true. ShowDialog
            // blocks here, and only a true result opens the personal center with PasswordModify
            // set.
            if (AppContext.TryGetSwitch("User.Login.ChangePassword", out bool changePassword) && changePassword)
            {
                var result = new ChangePasswordDialog(this).ShowDialog();
                if (result == true)
                {
                    ShowPersonalCenter(true);
                }
            }
            // Reached after any dialog has closed, so the tray icon appears only then.
            TrayIt.Show();
        }

        /// <summary>
        ///  侧边栏改变
        /// </summary>
        /// <param name="sidebar"></param>
        private void OnSelectedSidebarChanged(Sidebar sidebar)
        {
            // A null selection means the personal center is showing, so the panel becomes visible.
            // Any section hides it and clears that section's unread flag.
            Personal.Visibility = sidebar == null ? Visibility.Visible : Visibility.Collapsed;
            if (sidebar != null)
                sidebar.HasNewMsg = false;
        }

        /// <summary>
        /// 获取用户头像地址
        /// </summary>
        public async void GetAvatarUrl()
        {
            // ConfigureAwait(true) resumes on the UI thread, so the ShowLocalProtofile
            // notification is raised there. When result tests false, or Data is not a JSON object,
            // the avatar stays unchanged.
            var result = await App.Gateway.GetAsync<object>(URLs.User.GetBaseInfo).ConfigureAwait(true);
            if (result)
            {
                if (result.Data is JObject jObject)
                {
                    ShowLocalProtofile = jObject.Value<string>("avatarUrl");
                }
            }
        }

        /// <summary>
        /// 开发者工具
        /// </summary>
        /// <param name="window"></param>
        private static void OnDevTools(MainWindow window)
        {
            try
            {
                // This puts the log file on the clipboard as a file-drop list. Passing true keeps
                // the data on the clipboard after the process exits.
                Clipboard.SetDataObject(new DataObject(DataFormats.FileDrop, new[] { AlriRa.Logger.Log<AlriRa.Logger.Default>.FileName }), true);
                // Only the clipboard copy always happens. The overlay appears only when the window
                // has an AdornerDecorator with an adorner layer and a ControlTemplate keyed
                // "DevTools" is found.
                if (window.FindChild<AdornerDecorator>() is AdornerDecorator decorator)
                {
                    if (decorator.AdornerLayer is AdornerLayer layer)
                    {
                        if (window.TryFindResource("DevTools") is ControlTemplate template)
                        {
                            var visual = decorator.Child;
                            var adorner = new TemplatedAdorner(visual, template);

                            // This DispatcherTimer constructor starts the timer at once; about
                            // 1024 ms later AdornerTimer_Tick runs, so the overlay shows briefly
                            // and once.
                            var timer = new DispatcherTimer(TimeSpan.FromMilliseconds(1024), DispatcherPriority.Normal, AdornerTimer_Tick, visual.Dispatcher);
                            timer.Tag = adorner;

                            layer.Add(adorner);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure, including a clipboard held by another process, is logged as a
                // warning and swallowed, so the command does not throw.
                AlriRa.Logger.Log<AlriRa.Logger.Default>.Warn("复制日志文件到系统剪切板时产生异常：", ex);
            }
        }

        /// <summary>
        /// 展示个人中心
        /// </summary>
        private async void ShowPersonalCenter(bool changePassword)
        {
            // Clearing the selection first shows the personal-center panel at once, before the
            // request returns.
            SelectedSidebar = null;
            // Fetches the same base info as GetAvatarUrl, on the UI thread, and copies it into the
            // static UserInfo and then into the view model.
            var result = await App.Gateway.GetAsync<object>(URLs.User.GetBaseInfo).ConfigureAwait(true);
            if (result)
            {
                if (result.Data is JObject jObject)
                {
                    // The avatar URL updates both UserInfo and this window's property in one
                    // chained assignment.
                    UserInfo.TeacherAvatarUrl = ShowLocalProtofile = jObject.Value<string>("avatarUrl");
                    UserInfo.TeacherNickName = jObject.Value<string>("nickname");
                    string jGender = jObject.Value<string>("gender");
                    // Only "MALE" and "FEMALE" are mapped, to 男 and 女; any other value, or none,
                    // leaves the previous TeacherGender in place.
                    if(jGender == "MALE")
                    {
                        UserInfo.TeacherGender = "男";
                    }
                    else if(jGender == "FEMALE")
                    {
                        UserInfo.TeacherGender = "女";
                    }
                    UserInfo.TeacherName = jObject.Value<string>("name");
                    UserInfo.TeacherPhoneNumber = jObject.Value<string>("cellphone");
                    UserInfo.TeacherEmail = jObject.Value<string>("email");
                    UserInfo.TeacherSchool = jObject.Value<string>("school");
                    UserInfo.TeacherProvince = jObject.Value<string>("province");
                    UserInfo.TeacherCity = jObject.Value<string>("city");
                    // The JSON key "area" feeds TeacherTown, which CheckAreaName later uses as the
                    // third level of the area text.
                    UserInfo.TeacherTown = jObject.Value<string>("area");
                    UserInfo.TeacherIntroduce = jObject.Value<string>("brief");

                    // When the request fails, nothing reaches the view model, and the panel keeps
                    // whatever it showed before.
                    GetInitTeacherData(PersonalCenterViewModel.GetViewModel(), changePassword);
                }
            }
        }
        /// <summary>
        /// 设置第一次进来信息栏
        /// </summary>
        /// <param name="personal"></param>
        private static void GetInitTeacherData(PersonalCenterViewModel personal, bool changePassword)
        {

            // Reads only from UserInfo, so it must run after UserInfo is filled, as
            // ShowPersonalCenter does.
            personal.ShowLocalProtofile = UserInfo.TeacherAvatarUrl;
            personal.ShowNickName = UserInfo.TeacherNickName;
            personal.ShowGender = UserInfo.TeacherGender;
            personal.ShowReallyName = UserInfo.TeacherName;
            personal.ReallyPhoneNumber = UserInfo.TeacherPhoneNumber;
            // This masks four digits after the first three: "13812345678" becomes "138****5678".
            // A number that is null or shorter than 7 characters is shown as it is.
            personal.ShowNewPhoneNumber = UserInfo.TeacherPhoneNumber != null && UserInfo.TeacherPhoneNumber.Length >= 7
                ? UserInfo.TeacherPhoneNumber.Remove(3, 4).Insert(3, "****")
                : UserInfo.TeacherPhoneNumber;
            personal.ShowTeacherInformation = UserInfo.TeacherIntroduce;
            // A null or empty province gives an empty area. Otherwise the province is followed by
            // CheckAreaName's suffix, for example "广东省" + " - 广州市 - 天河区".
            personal.ShowArea = string.IsNullOrEmpty(UserInfo.TeacherProvince) ? "" : UserInfo.TeacherProvince + CheckAreaName(UserInfo.TeacherCity, UserInfo.TeacherTown);
            // True when reached from the password change after login, false when reached from the
            // Head command.
            personal.PasswordModify = changePassword;
        }
        /// <summary>
        /// 修改省市名称
        /// </summary>
        /// <param name="city"></param>
        /// <param name="town"></param>
        public static string CheckAreaName(string city, string town)
        {
            var resultName = string.Empty;
            // The city is left out when it is "县", "市辖区" or "省直辖县级行政区划", and the town when it is
            // "市辖区". For example, city "市辖区" with town "朝阳区" gives " - 朝阳区", and city "杭州市" with
            // town "西湖区" gives " - 杭州市 - 西湖区".
            if(city != "县" && city != "市辖区" && city != "省直辖县级行政区划")
            {
                resultName += " - " + city;
            }
            if (town != "市辖区")
            {
                resultName += " - " + town;
            }
            return resultName;
        }

        /// <summary>
        /// Dev 计时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void AdornerTimer_Tick(object sender, EventArgs e)
        {
            // Stops the timer first so it does not tick again, then takes the adorner from Tag and
            // calls Detach on it.
            var timer = sender as DispatcherTimer;
            timer?.Stop();

            if (timer?.Tag is TemplatedAdorner adorner)
                adorner.Detach();
        }

        /// <summary>
        /// 当命令被执行时引发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Acts only when the sender is a MainWindow. DevTools and Head are matched by
            // reference, and other commands reaching here fall through with no action.
            if (sender is MainWindow window)
            {
                var command = e.Command;
                if (ReferenceEquals(command, DevTools))
                    OnDevTools(window);
                else if (command == Head)
                    window.ShowPersonalCenter(false);
            }
        }

        /// <summary>
        /// 当侧边栏改变时引发
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnSelectedSidebarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MainWindow)d).OnSelectedSidebarChanged((Sidebar)e.NewValue);
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "5.0.2.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            
            #line 1 "..\..\..\MainWindow.xaml"
            System.Uri resourceLocater = new System.Uri("/AlriRa.Teacher;component/mainwindow.xaml", System.UriKind.Relative);
            
            #line default
            #line hidden

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "5.0.2.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler)
        {
            // Lets the XAML loader bind an event handler named in markup to a method on this
            // window.
            return global::System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "5.0.2.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            // Each id is one hookup from MainWindow.xaml. Id 1 wires Loaded to Window_Loaded, and
            // ids 2 to 5 store named elements in the fields above. An id outside 1 to 5 matches no
            // case and only marks the content as loaded.
            switch (connectionId)
            {
            case 1:
            this.Loaded += new System.Windows.RoutedEventHandler(this.Window_Loaded);
            
            #line default
            #line hidden
            return;
            case 2:
            
            #line 34 "..\..\..\MainWindow.xaml"
            this.hb = ((System.Windows.Controls.Button)(target));
            
            #line default
            #line hidden
            return;
            case 3:
            this.ChromiumView = ((AlriRa.Teacher.Views.Preparing.ChromiumView)(target));
            return;
            case 4:
            this.Personal = ((AlriRa.Teacher.Views.Preparing.PersonalCenter)(target));
            return;
            case 5:
            this.Snackbar = ((MaterialDesignThemes.Wpf.Snackbar)(target));
            return;
            }
            this._contentLoaded = true;
        }

        #endregion
    }
}
