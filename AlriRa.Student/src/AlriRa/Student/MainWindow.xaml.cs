/*
 * Code-behind for the main window, which serves as its own data context. Its single sidebar entry
 * is selected on construction; setting the selection to null reveals the personal panel, which
 * ShowPersonalCenter does before filling UserInfo and the personal-center view model from the user
 * info endpoint. Class-level bindings route the DevTools and Head commands to one handler. Closing
 * only hides the window, and loading maximizes it, fetches the avatar, optionally shows the
 * change-password dialog, then shows the tray icon and requests the messaging user signature.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using AlriRa.Student.Models;
using AlriRa.Student.Net.Http;
using AlriRa.Student.Properties;
using AlriRa.Student.Views.LoginRegister;
using AlriRa.Student.ViewModels.Messaging;
using AlriRa.Student.ViewModels.PersonalCenter;
using AlriRa.Windows;
using AlriRa.Windows.Controls;
using Newtonsoft.Json.Linq;

namespace AlriRa.Student
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : ChromeWindow
    {
        /// <summary>
        /// Fixed list with one entry; the constructor selects it, so the window opens on it.
        /// </summary>
        public ReadOnlyCollection<Sidebar> Sidebars { get; } = new ReadOnlyCollection<Sidebar>
        (
            new List<Sidebar>
            {
                new Sidebar(1, "课程", "Curriculum")
            }
        );

        /// <summary>
        /// Backs SelectedSidebar; the change callback toggles the personal panel.
        /// </summary>
        public static readonly DependencyProperty SelectedSidebarProperty = DependencyProperty
            .Register
            (
                "SelectedSidebar",
                typeof(Sidebar),
                typeof(MainWindow),
                new PropertyMetadata(default(Sidebar?), OnSelectedSidebarChanged)
            );

        public static readonly RoutedCommand DevTools = new RoutedCommand(nameof(DevTools), typeof(MainWindow));

        public static readonly RoutedCommand GoTo = new RoutedCommand(nameof(GoTo), typeof(MainWindow));

        public static readonly RoutedCommand Head = new RoutedCommand(nameof(Head), typeof(MainWindow));

        public static readonly RoutedCommand More = new RoutedCommand(nameof(More), typeof(MainWindow));

        public string? Subtitle
        {
            get
            {
                // Outside production this gives a text such as "v1.2.0, Build @Test" from the
                // informational version, description and environment; the is var tests always
                // match, so a missing attribute only leaves its part empty.
                return AppSettings.IsProduction ? null : (
                    GetType().Assembly is Assembly assembly &&
                    assembly.GetCustomAttribute<AssemblyDescriptionAttribute>() is var descriptionAttribute &&
                    assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>() is var informationalVersionAttribute
                    ?
                    "v" + informationalVersionAttribute?.InformationalVersion +
                    ", " + descriptionAttribute?.Description +
                    " @" + AppSettings.Environment
                    :
                    null
                );
            }
        }

        public Sidebar? SelectedSidebar
        {
            get { return (Sidebar?)GetValue(SelectedSidebarProperty); }
            set
            {
                // The equality guard stops repeated assignments from raising PropertyChanged.
                if (Equals(SelectedSidebar, value))
                    return;
                SetValue(SelectedSidebarProperty, value);
                OnPropertyChanged();
            }
        }

        private bool isPersonalCenterOpen;
        public bool IsPersonalCenterOpen
        {
            get { return isPersonalCenterOpen; }
            private set
            {
                if (isPersonalCenterOpen == value)
                    return;
                isPersonalCenterOpen = value;
                OnPropertyChanged();
            }
        }

        private string? localPotrofile;
        public string? ShowLocalProtofile
        {
            get { return localPotrofile; }
            set
            {
                if (string.Equals(localPotrofile, value, StringComparison.Ordinal))
                    return;
                localPotrofile = value;
                OnPropertyChanged();
            }
        }

        private string? wrong;
        public string? WrongInfo
        {
            get { return wrong; }
            set
            {
                if (string.Equals(wrong, value, StringComparison.Ordinal))
                    return;
                wrong = value;
                OnPropertyChanged();
            }
        }

        static MainWindow()
        {
            // Registered per class, so every MainWindow handles these commands through OnExecuted
            // without instance-level setup.
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(DevTools, OnExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(Head, OnExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(More, OnExecuted));
        }


        /// <summary>
        /// Un-minimizes before showing and activating, so a minimized or hidden window is brought
        /// back to the front.
        /// </summary>
        internal void Restore()
        {
            if (WindowState == WindowState.Minimized)
                WindowState = WindowState.Normal;
            Show();
            Activate();
            this.SwitchToThisWindow();
        }

        /// <inheritdoc />
        public MainWindow()
        {
            InitializeComponent();
            DataContext = this;
            // Selecting the first entry runs the change callback and collapses the personal panel.
            SelectedSidebar = Sidebars.First();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the window object alive; the close button only hides it so it can
            // be shown again later.
            e.Cancel = true;
            Hide();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Runs only when a close is not cancelled, and removes the tray icon then.
            TrayIt.Hide();
            base.OnClosed(e);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Maximized;
            GetAvatarUrl();
            // When the AppContext switch is set, a confirmed change-password dialog opens the
            // personal center in password mode.
            if (AppContext.TryGetSwitch("User.Login.ChangePassword", out var enabled) && enabled)
            {
                var dialog = new ChangePasswordDialog(this);
                if (dialog.ShowDialog() == true) ShowPersonalCenter(true);
            }

            // The tray icon and user signature request wait for the modal dialog above.
            TrayIt.Show();
            MessageViewModel.GetUserSig();
        }

        /// <summary>
        ///     获取头像
        /// </summary>
        public async void GetAvatarUrl()
        {
            // ConfigureAwait(true) resumes on the UI thread so the bound property is set there; a
            // failed call leaves the avatar unchanged. Being async void, control returns to
            // Window_Loaded at this await.
            var result = await AlriRa.Net.Gateways.GatewayFactory
                .GetAsync<object>(URLs.User.GetBaseInfo).ConfigureAwait(true);
            if (result.IsSuccess && result.Data is JObject remoteData)
                ShowLocalProtofile = remoteData.Value<string>("avatarUrl");
        }
        private void OnSelectedSidebarChanged(Sidebar? sidebar)
        {
            // No selection means the personal center is showing; any sidebar hides it.
            Personal.Visibility = sidebar == null ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void OnDevTools(MainWindow window)
        {
            try
            {
                // Puts the log file on the clipboard as a file-drop list and keeps it there after
                // the process exits.
                Clipboard.SetDataObject
                (
                    new DataObject(DataFormats.FileDrop, new string[] { Logger.Log<Logger.Default>.FileName }), true
                );
                // The DevTools template is laid over the decorator's child as an adorner; the
                // timer, which this constructor overload starts, removes it after 1024 ms.
                if (window.FindChild<AdornerDecorator>() is { AdornerLayer: { } adornerLayer } decorator &&
                    window.TryFindResource("DevTools") is ControlTemplate controlTemplate)
                {
                    var adorner = decorator.Child;
                    var templatedAdorner = new TemplatedAdorner(adorner, controlTemplate);
                    var timer = new DispatcherTimer(TimeSpan.FromMilliseconds(1024), DispatcherPriority.Normal, AdornerTimer_Tick, adorner.Dispatcher);
                    // The tag carries the adorner to the static tick handler.
                    timer.Tag = templatedAdorner;
                    adornerLayer.Add(templatedAdorner);
                }
            }
            catch(Exception ex)
            {
                // Clipboard or adorner errors are logged as warnings and not passed to the command
                // caller.
                Logger.Log<Logger.Default>.Warn("复制日志文件到系统剪切板时产生异常：", ex);
            }
        }

        private static void AdornerTimer_Tick(object sender, EventArgs e)
        {
            if (sender is DispatcherTimer timer)
            {
                // Stopping first makes the overlay a one-shot.
                timer.Stop();
                if
                (
                    timer.Tag is TemplatedAdorner templated
                )
                    templated.Detach();
            }
        }

        private static void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {

            if (sender is MainWindow window)
            {
                var command = e.Command;
                if (command == DevTools)
                    OnDevTools(window);
                else if (command == Head)
                    window.ShowPersonalCenter(false);
            }
        }

        [SuppressMessage("ReSharper", "AsyncVoidMethod", Justification = "<挂起>")]
        private async void ShowPersonalCenter(bool changePassword)
        {
            // Clearing the selection shows the personal panel before the request completes; if the
            // request fails it stays shown with the previous data.
            SelectedSidebar = null;
            var result = await AlriRa.Net.Gateways.GatewayFactory
                .GetAsync<object>(URLs.User.GetBaseInfo).ConfigureAwait(true);
            if (result.IsSuccess && result.Data is JObject remoteData)
            {
                var loginAvatarUrl = ShowLocalProtofile = remoteData.Value<string>("avatarUrl");
                UserInfo.StudentAvatarUrl = loginAvatarUrl;
                UserInfo.StudentNickName = remoteData.Value<string>("nickname");
                // Only MALE and FEMALE are mapped; any other value leaves the previous
                // StudentGender in place.
                switch (remoteData.Value<string>("gender"))
                {
                    case "MALE":
                        UserInfo.StudentGender = "男";
                        break;
                    case "FEMALE":
                        UserInfo.StudentGender = "女";
                        break;
                }

                UserInfo.StudentName = remoteData.Value<string>("name");
                UserInfo.StudentPhoneNumber = remoteData.Value<string>("cellphone");
                UserInfo.StudentEmail = remoteData.Value<string>("email");

                UserInfo.StudentProvince = remoteData.Value<string>("province");
                UserInfo.StudentCity = remoteData.Value<string>("city");
                UserInfo.StudentTown = remoteData.Value<string>("area");

                // Tag names are joined with commas, so ["数学","英语"] becomes "数学,英语"; without
                // learningSubjects or tagNames the previous value stays.
                var subject = remoteData["learningSubjects"];
                if (subject != null &&
                    subject.SelectToken("tagNames") is { } tags)
                    UserInfo.StudentingSubjects = string.Join(',', tags);
                UserInfo.StudentIntroduce = remoteData.Value<string>("brief");
                // The view model is filled only after UserInfo is updated, because it reads from
                // there.
                GetInitTeacherData(PersonalCenterViewModel.GetViewModel(), changePassword);
            }
        }

        /// <summary>
        /// Copies UserInfo into the personal-center view model; changePassword sets password mode.
        /// </summary>
        private static void GetInitTeacherData(PersonalCenterViewModel personal, bool changePassword)
        {
            personal.ShowLocalProtofile = UserInfo.StudentAvatarUrl;
            personal.ShowNickName = UserInfo.StudentNickName;
            personal.ShowGender = UserInfo.StudentGender;
            personal.ShowReallyName = UserInfo.StudentName;
            personal.ReallyPhoneNumber = UserInfo.StudentPhoneNumber;
            // Masks digits 4 to 7 of the phone number; "13812345678" becomes "138****5678". A
            // number that is null or shorter than 7 characters is shown as it is.
            personal.ShowNewPhoneNumber = UserInfo.StudentPhoneNumber != null && UserInfo.StudentPhoneNumber.Length >= 7
                ? UserInfo.StudentPhoneNumber.Remove(3, 4).Insert(3, "****")
                : UserInfo.StudentPhoneNumber;
            personal.ShowTeachingSubjects = UserInfo.StudentingSubjects;
            personal.ShowTeacherInformation = UserInfo.StudentIntroduce;
            // Empty without a province, otherwise the province plus the filtered city and town,
            // e.g. "北京市", "市辖区", "朝阳区" gives "北京市 - 朝阳区".
            personal.ShowArea = string.IsNullOrEmpty(UserInfo.StudentProvince) ? "" : UserInfo.StudentProvince + CheckAreaName(UserInfo.StudentCity, UserInfo.StudentTown);
            personal.PasswordModify = changePassword;

        }
        /// <summary>
        /// 处理返回的地区名
        /// </summary>
        /// <param name="city"></param>
        /// <param name="town"></param>
        /// <returns></returns>
        public static string CheckAreaName(string city, string town)
        {
            string area = string.Empty;

            // These three city values are skipped; a null city still adds a bare " - ".
            if (city != "县"
                && city != "市辖区"
                && city != "省直辖县级行政区划"
            )
                area += " - " + city;
            // Only 市辖区 is skipped for the town.
            if (town != "市辖区")
                area += " - " + town;
            return area;
        }

        /// <summary>
        /// Static callback required by the property metadata; forwards the new value to the
        /// instance method.
        /// </summary>
        private static void OnSelectedSidebarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MainWindow)d).OnSelectedSidebarChanged((Sidebar?)e.NewValue);
        }
    }
}
