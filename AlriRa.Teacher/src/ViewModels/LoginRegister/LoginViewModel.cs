/*
 * Drives the teacher login window as a state machine on LoginSkipType: the view shows a panel per
 * value, and commands move it between loading, login, register, recovery, protocol and school
 * screens. Every login path (saved token, password, SMS code, QR poll, registration) ends in
 * OnLoginedAsync, which stores the token and settings and then loads schools; picking or creating
 * a school opens MainWindow and closes this window. SMS sending and the 555 retry go through the
 * slider dialog, whose page calls closeWindow, which acts according to the current screen. Two
 * one-second DispatcherTimers run the code countdown and the QR poll.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DesktopUniversalCustomControl.CustomView.MsgDlg;
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using AlriRa.Net.Http;
using AlriRa.Teacher.Entity.Utility;
using AlriRa.Teacher.Models;
using AlriRa.Teacher.Models.LoginRegister;
using AlriRa.Teacher.Net.Http;
using AlriRa.Teacher.Properties;
using AlriRa.Teacher.Views.LoginRegister;
using AlriRa.Windows;

namespace AlriRa.Teacher.ViewModels.LoginRegister
{
    /// <summary>
    /// 教师登录注册（LoginStart 窗口）的视图模型：自动登录、密码/验证码/扫码登录、注册、找回密码、协议、选择与创建学堂。
    /// </summary>
    public class LoginViewModel : WindowBaseModel
    {
        #region 属性

        private LoginSkipType loginSkipType;
        /// <summary>
        /// 当前显示的界面
        /// </summary>
        public LoginSkipType LoginSkipType
        {
            get => loginSkipType;
            set
            {
                if (loginSkipType == value)
                    return;
                // closeWindow reads this to decide what a passed slider check does.
                loginSkipType = value;
                OnPropertyChanged();
            }
        }

        private string cellPhone;
        /// <summary>
        /// 手机号
        /// </summary>
        public string CellPhone
        {
            get => cellPhone;
            set
            {
                // The comparison is ordinal, so any character difference counts as a change, and
                // null and empty count as different.
                if (string.Equals(cellPhone, value, StringComparison.Ordinal))
                    return;
                cellPhone = value;
                OnPropertyChanged();
            }
        }

        private string loginPassword;
        /// <summary>
        /// 登录密码
        /// </summary>
        public string LoginPassword
        {
            get => loginPassword;
            set
            {
                if (string.Equals(loginPassword, value, StringComparison.Ordinal))
                    return;
                loginPassword = value;
                OnPropertyChanged();
            }
        }

        private string verifyCode;
        /// <summary>
        /// 短信验证码（验证码登录、注册、找回密码共用）
        /// </summary>
        public string VerifyCode
        {
            get => verifyCode;
            set
            {
                if (string.Equals(verifyCode, value, StringComparison.Ordinal))
                    return;
                verifyCode = value;
                OnPropertyChanged();
            }
        }

        private string password1;
        /// <summary>
        /// 新密码（注册、找回密码）
        /// </summary>
        public string Password1
        {
            get => password1;
            set
            {
                if (string.Equals(password1, value, StringComparison.Ordinal))
                    return;
                password1 = value;
                OnPropertyChanged();
            }
        }

        private string password2;
        /// <summary>
        /// 确认新密码
        /// </summary>
        public string Password2
        {
            get => password2;
            set
            {
                if (string.Equals(password2, value, StringComparison.Ordinal))
                    return;
                password2 = value;
                OnPropertyChanged();
            }
        }

        private bool isCodeLogin;
        /// <summary>
        /// 是否验证码登录（否则密码登录）
        /// </summary>
        public bool IsCodeLogin
        {
            get => isCodeLogin;
            set
            {
                if (isCodeLogin == value)
                    return;
                isCodeLogin = value;
                OnPropertyChanged();
            }
        }

        private bool isAutoLogin;
        /// <summary>
        /// 下次是否自动登录
        /// </summary>
        public bool IsAutoLogin
        {
            get => isAutoLogin;
            set
            {
                if (isAutoLogin == value)
                    return;
                isAutoLogin = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Starts true; the login, register and recovery paths turn it off during their requests
        /// and back on when they finish.
        /// </summary>
        private bool isLoginBtnEnabled = true;
        /// <summary>
        /// 登录（注册、找回）按钮是否可点击
        /// </summary>
        public bool IsLoginBtnEnabled
        {
            get => isLoginBtnEnabled;
            set
            {
                if (isLoginBtnEnabled == value)
                    return;
                isLoginBtnEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Turned off once a code is sent, and back on only through InitCodeTimerData.
        /// </summary>
        private bool isCodeButtonEnabled = true;
        /// <summary>
        /// 获取验证码按钮是否可点击
        /// </summary>
        public bool IsCodeButtonEnabled
        {
            get => isCodeButtonEnabled;
            set
            {
                if (isCodeButtonEnabled == value)
                    return;
                isCodeButtonEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Matches the text InitCodeTimerData restores when a countdown ends.
        /// </summary>
        private string codeDescription = "获取验证码";
        /// <summary>
        /// 获取验证码按钮的文字（倒计时）
        /// </summary>
        public string CodeDescription
        {
            get => codeDescription;
            set
            {
                if (string.Equals(codeDescription, value, StringComparison.Ordinal))
                    return;
                codeDescription = value;
                OnPropertyChanged();
            }
        }

        private bool isAgreeUserProtocol;
        /// <summary>
        /// 是否同意用户协议
        /// </summary>
        public bool IsAgreeUserProtocol
        {
            get => isAgreeUserProtocol;
            set
            {
                if (isAgreeUserProtocol == value)
                    return;
                isAgreeUserProtocol = value;
                OnPropertyChanged();
            }
        }

        private bool isAgreeTeacherProtocol;
        /// <summary>
        /// 是否同意教师协议
        /// </summary>
        public bool IsAgreeTeacherProtocol
        {
            get => isAgreeTeacherProtocol;
            set
            {
                if (isAgreeTeacherProtocol == value)
                    return;
                isAgreeTeacherProtocol = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 用户协议地址
        /// </summary>
        public string UserProtocol => "https://www.vendor.example/userAgreement.html";

        /// <summary>
        /// 教师协议地址
        /// </summary>
        public string TeacherProtocol => "https://www.vendor.example/lecturerAgreement.html";

        private bool isScanLogin;
        /// <summary>
        /// 是否扫码登录
        /// </summary>
        public bool IsScanLogin
        {
            get => isScanLogin;
            set
            {
                if (isScanLogin == value)
                    return;
                isScanLogin = value;
                OnPropertyChanged();
                // The QR code is fetched and polled only while the scan panel is shown.
                if (value)
                    RefreshQrCode();
                else
                    timerQrCode.Stop();
            }
        }

        private string qrCodeContent;
        /// <summary>
        /// 二维码内容
        /// </summary>
        public string QrCodeContent
        {
            get => qrCodeContent;
            set
            {
                if (string.Equals(qrCodeContent, value, StringComparison.Ordinal))
                    return;
                qrCodeContent = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set by a 702 poll result; cleared by RefreshQrCode, by a 700 or 704 result, and by
        /// ReturnQrCodeCommand.
        /// </summary>
        private bool isScaned;
        /// <summary>
        /// 是否已扫描二维码
        /// </summary>
        public bool IsScaned
        {
            get => isScaned;
            set
            {
                if (isScaned == value)
                    return;
                isScaned = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Raised by a 700 or 704 poll result; RefreshQrCode lowers it before asking for a new
        /// code.
        /// </summary>
        private bool isShowRefreshQrCodeButton;
        /// <summary>
        /// 是否显示二维码刷新按钮（二维码已失效）
        /// </summary>
        public bool IsShowRefreshQrCodeButton
        {
            get => isShowRefreshQrCodeButton;
            set
            {
                if (isShowRefreshQrCodeButton == value)
                    return;
                isShowRefreshQrCodeButton = value;
                OnPropertyChanged();
            }
        }

        private ReadOnlyCollection<SchoolInfo> schools;
        /// <summary>
        /// 用户所在的学堂
        /// </summary>
        public ReadOnlyCollection<SchoolInfo> Schools
        {
            get => schools;
            private set
            {
                // Equality here is by reference, so each new list from the server notifies even
                // when its contents are equal.
                if (Equals(schools, value))
                    return;
                schools = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region 命令

        /// <summary>
        /// Must run before the others: it supplies the window and the snackbar that the remaining
        /// commands rely on.
        /// </summary>
        public DelegateCommand<Window> LoadedWindowCommand { get; }
        public DelegateCommand LoginCommand { get; }
        public DelegateCommand CancelLoginCommand { get; }
        public DelegateCommand GetCodeCommand { get; }
        public DelegateCommand SwitchRegisterCommand { get; }
        public DelegateCommand SwitchLoginCommand { get; }
        public DelegateCommand ForgotPasswordCommand { get; }
        public DelegateCommand RegisterCheckCommand { get; }
        public DelegateCommand ForgotPasswordCheckCommand { get; }
        public DelegateCommand WatchUserProtocolCommand { get; }
        public DelegateCommand WatchTeacherProtocolCommand { get; }
        public DelegateCommand SureProtocolContinueCommand { get; }
        public DelegateCommand RefreshQrCodeCommand { get; }
        public DelegateCommand ReturnQrCodeCommand { get; }
        public DelegateCommand<SchoolInfo> ChooseSchoolCommand { get; }

        #endregion

        #region 构造函数

        public LoginViewModel()
        {
            // Countdowns and QR polling tick every second; each timer is started by its own path.
            timerCode = TimeClockFunction.DispatcherTimeFunc(timerCode, 1, GetCodeTimeValue);
            // Each field is still null when passed in; the field keeps whatever timer
            // DispatcherTimeFunc returns.
            timerQrCode = TimeClockFunction.DispatcherTimeFunc(timerQrCode, 1, GetTimerQrCodeValue);

            LoadedWindowCommand = new DelegateCommand<Window>(LoadedWindow);
            LoginCommand = new DelegateCommand(HandLoginAsync);
            CancelLoginCommand = new DelegateCommand(CancelLogin);
            GetCodeCommand = new DelegateCommand(GetCode);
            SwitchRegisterCommand = new DelegateCommand(() => Switch(LoginSkipType.Register));
            SwitchLoginCommand = new DelegateCommand(() => Switch(LoginSkipType.PasswordLogin));
            ForgotPasswordCommand = new DelegateCommand(() => Switch(LoginSkipType.ForgotPassword));
            RegisterCheckCommand = new DelegateCommand(RegisterCheck);
            ForgotPasswordCheckCommand = new DelegateCommand(ForgotPasswordCheck);
            // Protocol pages set the screen directly rather than through Switch, so the code and
            // passwords typed for registration survive the visit.
            WatchUserProtocolCommand = new DelegateCommand(() => LoginSkipType = LoginSkipType.UserProtocol);
            WatchTeacherProtocolCommand = new DelegateCommand(() => LoginSkipType = LoginSkipType.TeacherProtocol);
            SureProtocolContinueCommand = new DelegateCommand(SureProtocol);
            RefreshQrCodeCommand = new DelegateCommand(RefreshQrCode);
            // Only hides the scanned state; if the poll is still running, a later 702 result sets
            // it again.
            ReturnQrCodeCommand = new DelegateCommand(() => IsScaned = false);
            ChooseSchoolCommand = new DelegateCommand<SchoolInfo>(ChooseSchool);
        }

        #endregion

        #region 登录

        /// <summary>
        /// The window must contain an element named Snackbar; without one, ErrorMessageReturn drops
        /// every message.
        /// </summary>
        private void LoadedWindow(Window win)
        {
            LoginWindow = win;
            snackbar = win.FindName("Snackbar") as Snackbar;

            // Auto-login runs with the saved token; otherwise the remembered phone is filled in.
            if (Settings.Default.IsAutoLogin && !string.IsNullOrEmpty(Settings.Default.Token))
            {
                AutoLogin();
                return;
            }
            CellPhone = Settings.Default.UserName;
            // The screen is set last, after the phone, so the password panel opens already filled
            // in.
            LoginSkipType = LoginSkipType.PasswordLogin;
        }

        private async void AutoLogin()
        {
            // The loading screen stays up while the saved token is tried; failure falls back to
            // password login and shows the server's message.
            LoginSkipType = LoginSkipType.Loading;
            CellPhone = Settings.Default.UserName;
            IsAutoLogin = true;
            // The saved token goes in the Authorization header; the request has no body.
            var result = await App.Gateway.PostAsync<object>(URLs.SSO.AutoLogin, new { }).ConfigureAwait(true);
            if (result)
            {
                // A body that is not a JSON object passes null, which GetUserInfo ignores; the
                // settings are still saved and the schools queried.
                await OnLoginedAsync(result.Data as JObject).ConfigureAwait(true);
            }
            else
            {
                LoginSkipType = LoginSkipType.PasswordLogin;
                ErrorMessageReturn(result.Message);
            }
        }

        /// <summary>
        /// 密码登录或验证码登录
        /// </summary>
        private async void HandLoginAsync()
        {
            // Checks the phone first, then the code or the password. The first failure shows its
            // message and returns with the button and screen unchanged.
            if (!CheckUserName())
                return;
            if (IsCodeLogin ? !CheckVerifyCode(VerifyCode) : !CheckPassword(LoginPassword))
                return;

            IsLoginBtnEnabled = false;
            LoginSkipType = LoginSkipType.Loading;
            // The first attempt always sends repeatLogin false.
            var result = await LoginAsync(false).ConfigureAwait(true);
            if (result)
            {
                await OnLoginedAsync(result.Data as JObject).ConfigureAwait(true);
            }
            else if (result.Code == 555)
            {
                // Too many attempts: the slider check must pass first, then closeWindow logs in
                // again.
                LoginSkipType = LoginSkipType.PasswordLogin;
                // ShowDialog blocks here until the slider closes; the retry itself starts from
                // closeWindow, not from this method.
                ShowSlidingView(SlidingSendType.LOGIN_REGISTER);
            }
            else if (result.Code == 666)
            {
                // Signed in elsewhere: only a confirmed answer logs in again, taking over.
                LoginSkipType = LoginSkipType.PasswordLogin;
                // Any answer other than Yes leaves the user on the password screen without a
                // second request.
                if (MessageDialog.Show(result.Message, MessageButtonCount.OkCancel) == MessageBoxResult.Yes)
                {
                    // The second request sends repeatLogin true; if it fails, only its message is
                    // shown.
                    var again = await LoginAsync(true).ConfigureAwait(true);
                    if (again)
                        await OnLoginedAsync(again.Data as JObject).ConfigureAwait(true);
                    else
                        ErrorMessageReturn(again.Message);
                }
            }
            else
            {
                LoginSkipType = LoginSkipType.PasswordLogin;
                ErrorMessageReturn(result.Message);
            }
            // Reached on every branch, including the slider and confirmation branches after their
            // dialogs return.
            IsLoginBtnEnabled = true;
        }

        private Task<RequestResult<object>> LoginAsync(bool repeatLogin)
        {
            // The enum member's name, WINDOWS, is sent as text.
            var clientType = ClientType.WINDOWS.ToString();
            // IsCodeLogin picks both the endpoint and whether the code or the password goes in the
            // body; the other field is left out.
            if (IsCodeLogin)
                return App.Gateway.PostAsync<object>(URLs.SSO.VerifyCodeLogin, new { name = CellPhone, captchaCode = VerifyCode, clientType, repeatLogin });
            return App.Gateway.PostAsync<object>(URLs.SSO.PasswordLogin, new { name = CellPhone, password = LoginPassword, clientType, repeatLogin });
        }

        /// <summary>
        /// 登录成功：记录令牌与用户名，然后选择学堂。
        /// </summary>
        private async Task OnLoginedAsync(JObject job)
        {
            // The token is stored before the school request that follows.
            GetUserInfo(job);
            // Whatever the phone box holds is remembered, also after scan and auto login.
            Settings.Default.UserName = CellPhone;
            Settings.Default.IsAutoLogin = IsAutoLogin;
            // Save receives only these two names; storing the token is left to InvalidateToken.
            Settings.Default.Save(nameof(Settings.Default.UserName), nameof(Settings.Default.IsAutoLogin));
            await QuerySchoolsAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// 记录登录返回的令牌；未激活的账号（首次登录）须修改密码。
        /// </summary>
        private static void GetUserInfo(JObject job)
        {
            if (job == null)
                return;

            // A missing activate key reads as false, so such a response is treated as an
            // inactivated account.
            if (!job.Value<bool>("activate"))
            {
                // AppContext switches hold for the rest of the process unless something clears
                // them.
                AppContext.SetSwitch("User.Login.ChangePassword", true);
                AppContext.SetSwitch("User.Login.Inactivate", true);
            }

            // tokenHead "Bearer " with accessToken "xyz" gives "Bearer xyz".
            Authentication.InvalidateToken(string.Concat(job.Value<string>("tokenHead")?.Trim(), " ", job.Value<string>("accessToken")));
        }

        private void CancelLogin()
        {
            // Does not cancel a request in flight; it only returns to the login screen.
            LoginSkipType = LoginSkipType.PasswordLogin;
            // Re-enables the button in case a login request had disabled it.
            IsLoginBtnEnabled = true;
        }

        private void Switch(LoginSkipType type)
        {
            // Entering a screen clears the code and the new passwords and ends a running countdown.
            InitCodeTimerData();
            // A chained assignment, so all three properties become empty.
            VerifyCode = Password1 = Password2 = string.Empty;
            LoginSkipType = type;
        }

        #endregion

        #region 扫码登录

        private async void GetTimerQrCodeValue()
        {
            // Runs each second while timerQrCode is on, asking about the uuid from the last
            // RefreshQrCode.
            var result = await App.Gateway.PostAsync<object>(URLs.SSO.ScanStatus, new { uuid = codeData }).ConfigureAwait(true);
            switch (result.Code)
            {
                case 200:
                    // Scan login never turns on auto-login.
                    timerQrCode.Stop();
                    // The timer is stopped first so later ticks cannot start a second login.
                    IsAutoLogin = false;
                    LoginSkipType = LoginSkipType.Loading;
                    await OnLoginedAsync(result.Data as JObject).ConfigureAwait(true);
                    break;
                case 700:
                case 704:
                    // Expired or cancelled: the code is dimmed and polling stops until refreshed.
                    timerQrCode.Stop();
                    IsScaned = false;
                    IsShowRefreshQrCodeButton = true;
                    break;
                case 702:
                    IsScaned = true;
                    break;
                // These two codes change nothing, and polling continues.
                case 701:
                case 703:
                    break;
                // Any other code shows its message but leaves the timer running, so the message
                // can repeat every second.
                default:
                    ErrorMessageReturn(result.Message);
                    break;
            }
        }

        private async void RefreshQrCode()
        {
            // Clears the expired and scanned states before the request, whatever its outcome.
            IsShowRefreshQrCodeButton = false;
            IsScaned = false;
            var result = await App.Gateway.PostAsync<object>(URLs.SSO.ScanContent, new { }).ConfigureAwait(true);
            // On failure the timer is not started, and the previous code content stays on screen.
            if (!result.IsSuccess)
            {
                ErrorMessageReturn(result.Message);
                return;
            }
            codeData = result.Data?.ToString();
            // For a uuid of abc, the content is the teacher site's download page with
            // ?qrcode=abc&clientType=WINDOWS appended.
            QrCodeContent = AppSettings.Teacher + "/download.html#/?qrcode=" + codeData + "&clientType=" + ClientType.WINDOWS;
            timerQrCode.Start();
        }

        #endregion

        #region 注册、找回密码

        private async void RegisterCheck()
        {
            // The phone, code and new-password checks run first; the two protocol boxes are
            // checked last.
            if (!CheckUserName() || !CheckVerifyCode(VerifyCode) || !CheckNewPassword())
                return;
            if (!IsAgreeUserProtocol || !IsAgreeTeacherProtocol)
            {
                ErrorMessageReturn("请阅读并同意用户协议和教师协议");
                return;
            }

            IsLoginBtnEnabled = false;
            // The register body carries no password; it is set afterwards when the account has
            // none.
            var result = await App.Gateway.PostAsync<object>(URLs.SSO.Register, new
            {
                name = CellPhone,
                captchaCode = VerifyCode,
                clientType = ClientType.WINDOWS.ToString(),
                agree = true
            }).ConfigureAwait(true);
            // The token must arrive as a JSON object; any other result shows the server's message.
            if (result.IsSuccess && result.Data is JObject job)
            {
                // The new account's token comes first: the protocol and password requests need it.
                GetUserInfo(job);
                // The results of both agreement requests are not read; registration continues
                // either way.
                await App.Gateway.PostAsync(URLs.User.AgreeUserProtocol, new { }).ConfigureAwait(true);
                await App.Gateway.PostAsync(URLs.User.AgreeTeacherProtocol, new { }).ConfigureAwait(true);
                // A false or missing hasPwd makes Password1 the account's password.
                if (!job.Value<bool>("hasPwd"))
                {
                    var setting = await App.Gateway.PostAsync(URLs.SSO.SettingPassword, new { password = Password1 }).ConfigureAwait(true);
                    if (!setting.IsSuccess)
                    {
                        ErrorMessageReturn(setting.Message);
                        // Re-enabled here because this return skips the final re-enable.
                        IsLoginBtnEnabled = true;
                        return;
                    }
                }
                // OnLoginedAsync stores the same token again, then saves the settings and loads
                // the schools.
                await OnLoginedAsync(job).ConfigureAwait(true);
            }
            else
            {
                ErrorMessageReturn(result.Message);
            }
            IsLoginBtnEnabled = true;
        }

        private async void ForgotPasswordCheck()
        {
            if (!CheckUserName() || !CheckVerifyCode(VerifyCode) || !CheckNewPassword())
                return;

            IsLoginBtnEnabled = false;
            var result = await App.Gateway.PostAsync(URLs.SSO.ForgotPassword, new
            {
                newPassword = Password1,
                mobile = CellPhone,
                captchaCode = VerifyCode,
            }).ConfigureAwait(true);
            if (result)
            {
                // Back to password login with the phone kept and the password box emptied.
                IsCodeLogin = false;
                // Null rather than empty, so the box is cleared even when it already held an empty
                // string.
                LoginPassword = null;
                // Switch also clears the code and the new passwords and resets the countdown.
                Switch(LoginSkipType.PasswordLogin);
            }
            else
            {
                ErrorMessageReturn(result.Message);
            }
            IsLoginBtnEnabled = true;
        }

        private void SureProtocol()
        {
            // Agreeing on either protocol page returns to registration with that box ticked.
            if (LoginSkipType == LoginSkipType.TeacherProtocol)
                IsAgreeTeacherProtocol = true;
            else
                IsAgreeUserProtocol = true;
            // Either page returns to registration, whichever box was ticked.
            LoginSkipType = LoginSkipType.Register;
        }

        #endregion

        #region 学堂

        private async Task QuerySchoolsAsync()
        {
            LoginSkipType = LoginSkipType.Loading;
            var result = await App.Gateway.GetAsync<ReadOnlyCollection<SchoolInfo>>(URLs.Course.GetSchools).ConfigureAwait(true);
            if (!result.IsSuccess)
            {
                // On failure the token stored by GetUserInfo stays, but the view returns to
                // password login.
                LoginSkipType = LoginSkipType.PasswordLogin;
                ErrorMessageReturn(result.Message);
                return;
            }
            Schools = result.Data;
            // The choose-school screen is shown before the create dialog, so cancelling that
            // dialog leaves the user on it.
            LoginSkipType = LoginSkipType.ChooseSchool;
            // A teacher without a school creates one first.
            if (Schools is not { Count: > 0 })
                CreateSchool();
        }

        private void ChooseSchool(SchoolInfo school)
        {
            // A null school, such as an empty command parameter, is ignored.
            if (school is null)
                return;
            // The chosen ID is stored under this application key before the main window is
            // created.
            Application.Current.Set("User.Selected.School.ID", school.ID);
            StartMainWindow();
        }

        /// <summary>
        /// The dialog is modal. Only a true result opens the main window; false or null leaves the
        /// choose-school screen as it is here.
        /// </summary>
        private void CreateSchool()
        {
            // The dialog remembers the new school as the selected one; cancelling it either
            // returns here or, for an activated account, quits.
            if (new CreateSchoolDialog(LoginWindow).ShowDialog() == true)
                StartMainWindow();
        }

        /// <summary>
        /// 打开主窗口并关闭登录窗口
        /// </summary>
        private void StartMainWindow()
        {
            // Queued, so the caller's remaining statements run before the login window closes;
            // the main window is shown first so the application keeps a window.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                new MainWindow().Show();
                LoginWindow.Close();
            }));
        }

        #endregion

        #region 验证码

        private void GetCode()
        {
            // The phone is checked before the slider opens; what follows a passed check depends
            // on the current screen.
            if (CheckUserName())
                ShowSlidingView(SlidingSendType.SEND_SMS);
        }

        /// <summary>
        /// From 60, ticks show 60 down to 1, and the 61st tick resets the button, about a minute in
        /// all.
        /// </summary>
        private void GetCodeTimeValue()
        {
            // Ticks show (60) down to (1); the tick that finds 0 resets the button.
            if (codeTimeValue > 0)
                CodeDescription = $"获取验证码({codeTimeValue--})";
            else
                InitCodeTimerData();
        }

        private void InitCodeTimerData()
        {
            // Stopped first. Switch also calls this, so changing screens frees the button and
            // resets the label.
            timerCode.Stop();
            // Resets the starting value for the next countdown.
            codeTimeValue = 60;
            IsCodeButtonEnabled = true;
            CodeDescription = "获取验证码";
        }

        /// <summary>
        /// 显示图形滑动验证
        /// </summary>
        private void ShowSlidingView(SlidingSendType sendType)
        {
            // A new dialog each time, owned by the login window so it stays above it.
            slidingWebBrowser = new SlidingWebBrowser { Owner = LoginWindow };
            // The phone and the enum name of sendType go in the query string; the view model is
            // passed so the page can reach closeWindow.
            slidingWebBrowser.InitData(AppSettings.Teacher + "/checkpageH5.html#/?cellphone=" + CellPhone + "&captchaVerify=" + sendType + "&type=window", this);
            // Blocks until closeWindow closes it.
            slidingWebBrowser.ShowDialog();
        }

        /// <summary>
        /// 滑动验证页面关闭时调用（SlidingWebBrowser），<paramref name="obj"/> 为含 flag 的 JSON。
        /// </summary>
        public async void closeWindow(object obj)
        {
            // The dialog is closed on every call; a null argument means it closed without a
            // result.
            slidingWebBrowser.Close();
            if (obj == null)
                return;

            // The argument's text must be a JSON object with flag true; a false or missing flag
            // shows the failure message.
            if (!(JsonConvert.DeserializeObject(obj.ToString()) is JObject result && result.Value<bool>("flag")))
            {
                ErrorMessageReturn("获取失败");
                return;
            }

            // A passed check sends the code for the current screen; on the login screen with
            // password login it is the 555 retry.
            CaptchaType smsType;
            switch (LoginSkipType)
            {
                case LoginSkipType.Register:
                    smsType = CaptchaType.LOGIN_REGISTER;
                    break;
                case LoginSkipType.ForgotPassword:
                    smsType = CaptchaType.CHANGE_PASSWORD;
                    break;
                // The password screen sends a code only while code login is on; otherwise it falls
                // through to the 555 retry.
                case LoginSkipType.PasswordLogin when IsCodeLogin:
                    smsType = CaptchaType.LOGIN_REGISTER;
                    break;
                default:
                    // HandLoginAsync runs its own checks again before logging in.
                    HandLoginAsync();
                    return;
            }

            // smsType is sent as its enum name.
            var send = await App.Gateway.PostAsync(URLs.SSO.SendCaptcha, new { mobile = CellPhone, smsType = smsType.ToString() }).ConfigureAwait(true);
            if (send)
            {
                // 倒计时60s后可重新获取验证码
                IsCodeButtonEnabled = false;
                // The first tick, one second later, shows a count of 60.
                timerCode.Start();
            }
            else
            {
                ErrorMessageReturn(send.Message);
            }
        }

        #endregion

        #region 检查

        private bool CheckUserName()
        {
            if (string.IsNullOrWhiteSpace(CellPhone))
                return ErrorMessageReturn("手机号不能为空");
            // The pattern spells 11 digits: a 1, then 3 to 9, then nine more, for example
            // 13812345678.
            if (!StringFormatType.ValidationResult(CellPhone, "1[3-9]\\d{9}", 11))
                return ErrorMessageReturn("无效的手机号");
            return true;
        }

        private bool CheckVerifyCode(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
                return ErrorMessageReturn("验证码不能为空");
            // The pattern allows digits only; 123456 matches, while a code with a space or a
            // letter does not.
            if (!StringFormatType.ValidationResult(code, "^\\d+$", 6))
                return ErrorMessageReturn("无效的验证码");
            return true;
        }

        private bool CheckPassword(string password)
        {
            // Login passwords are only checked for emptiness; the format rules apply only to new
            // passwords.
            if (string.IsNullOrWhiteSpace(password))
                return ErrorMessageReturn("密码不能为空");
            return true;
        }

        private bool CheckNewPassword()
        {
            if (string.IsNullOrWhiteSpace(Password1))
                return ErrorMessageReturn("密码不能为空");
            // abc12345 passes. abcdefgh fails the digit lookahead, 12345678 fails the letter
            // lookahead, and any whitespace or CJK character fails the body.
            if (!StringFormatType.ValidationResult(Password1, "^(?![^\\d]+$)(?![^a-zA-Z]+$)[^\\u4e00-\\u9fa5\\s]+$", 8))
                return ErrorMessageReturn("密码至少8位且必须含有字母和数字");
            // Compared only after the format passes, as an exact ordinal match.
            if (Password1 != Password2)
                return ErrorMessageReturn("两次密码输入不一致");
            return true;
        }

        /// <summary>
        /// 显示警告信息，返回 false 以便检查方法直接返回。
        /// </summary>
        private bool ErrorMessageReturn(string errorMsg)
        {
            // A true neverConsiderToBeDuplicate lets a repeated identical message show again, each
            // for three seconds; a null snackbar drops it.
            snackbar?.MessageQueue?.Enqueue(errorMsg, null, null, null, false, true, TimeSpan.FromSeconds(3));
            return false;
        }

        #endregion

        #region 参数

        /// <summary>
        /// Set by LoadedWindow and null until then.
        /// </summary>
        private Window LoginWindow;
        private Snackbar snackbar;
        /// <summary>
        /// Replaced by each ShowSlidingView call; closeWindow closes the latest one.
        /// </summary>
        private SlidingWebBrowser slidingWebBrowser;
        private readonly DispatcherTimer timerCode;
        private readonly DispatcherTimer timerQrCode;
        /// <summary>
        /// Decremented once per tick and reset to 60 by InitCodeTimerData.
        /// </summary>
        private int codeTimeValue = 60;
        /// <summary>
        /// The uuid of the current QR code, empty until the first successful refresh.
        /// </summary>
        private string codeData = string.Empty;

        #endregion
    }
}
