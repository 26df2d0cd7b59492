/*
 * Runs the student client's sign-in window, where UserOperationType picks the panel: password
 * login, auto-login, QR scan login, SMS-code registration, first password setup or password reset.
 * Commands validate input and post to SSO endpoints through GatewayFactory. On failure they show
 * an error through WrongInfo and a timed popup; on success they pass the returned user JSON to
 * StartWindow, which records the token, saves settings and swaps in MainWindow. SMS codes are sent
 * only after the modal sliding check reports back through closeWindow. The four DispatcherTimers
 * made in InitData drive the two resend countdowns, QR polling and popup hiding, and LoadedWindow
 * must run before any login succeeds.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using DesktopUniversalCustomControl.CustomView.MsgDlg;
using AlriRa.Communal;
using AlriRa.Net.Gateways;
using AlriRa.Student.Communal;
using AlriRa.Student.Models;
using AlriRa.Student.Models.LoginRegister;
using AlriRa.Student.Net.Http;
using AlriRa.Student.Properties;
using AlriRa.Student.Windows.Views;
using AlriRa.Student.Views;
using AlriRa.Student.Views.LoginRegister;

namespace AlriRa.Student.ViewModels.LoginRegister
{
    /// <summary>
    /// 用户登录注册类
    /// </summary>
    public class LoginViewModel : WindowBaseModel<LoginStart>
    {
        #region 全局变量

        /// <summary>
        /// 警告信息
        /// </summary>
        private string _wrongInfo;

        /// <summary>
        /// 网页链接地址
        /// </summary>
        private string _address;

        /// <summary>
        /// 二维码内容
        /// </summary>
        private string _QrCodeContent;

        /// <summary>
        /// 是否已扫描二维码
        /// </summary>
        private bool _isScaned;

        /// <summary>
        /// 是否展示信息弹窗
        /// </summary>
        private bool _isShowPopupMessage;

        /// <summary>
        /// 用户操作登录方式
        /// </summary>
        private UserOperationType _userOperationType;

        #endregion

        #region  属性

        /// <summary>
        /// 警告信息
        /// </summary>
        public string WrongInfo
        {
            get => _wrongInfo;
            set
            {
                // The ordinal comparison means a change notification fires only for a different
                // string. Every property in this class uses the same compare, assign, notify
                // pattern. So showing the same error twice leaves the binding untouched, while
                // ErrorMessageReturn still reopens the popup.
                if (string.Equals(_wrongInfo, value, StringComparison.Ordinal))
                {
                    return;
                }

                _wrongInfo = value;
                OnPropertyChanged(nameof(WrongInfo));
            }
        }

        /// <summary>
        /// 网页链接地址
        /// </summary>
        public string Address
        {
            get => _address;
            set
            {
                // ShowSlidingView writes this address and passes the same value on to the sliding
                // check browser window.
                if (string.Equals(_address, value, StringComparison.Ordinal))
                {
                    return;
                }

                _address = value;
                OnPropertyChanged(nameof(Address));
            }
        }

        /// <summary>
        /// 二维码内容
        /// </summary>
        public string QrCodeContent
        {
            get => _QrCodeContent;
            set
            {
                // GetQrCodeContent rebuilds this text each time new scan content arrives; a failed
                // content request leaves the old text in place.
                if (string.Equals(_QrCodeContent, value, StringComparison.Ordinal))
                {
                    return;
                }

                _QrCodeContent = value;
                OnPropertyChanged(nameof(QrCodeContent));
            }
        }

        /// <summary>
        /// 是否已扫描二维码
        /// </summary>
        public bool IsScaned
        {
            get => _isScaned;
            set
            {
                if (_isScaned == value)
                {
                    return;
                }

                _isScaned = value;
                OnPropertyChanged(nameof(IsScaned));
            }
        }

        /// <summary>
        /// 是否展示信息弹窗
        /// </summary>
        public bool IsShowPopupMessage
        {
            get => _isShowPopupMessage;
            set
            {
                // ShowSnackBarMessage sets this to true, and the popup timer tick sets it back to
                // false.
                if (_isShowPopupMessage == value)
                {
                    return;
                }

                _isShowPopupMessage = value;
                OnPropertyChanged(nameof(IsShowPopupMessage));
            }
        }

        /// <summary>
        /// 界面状态
        /// </summary>
        public UserOperationType UserOperationType
        {
            get => _userOperationType;
            set
            {
                // This value selects the visible panel. The methods here set PasswordLogin,
                // Loading, Register, ForgotPassword, SettingPassword and UserProtocol. closeWindow
                // reads it to decide which captcha to request, so switching panels changes what a
                // finished sliding check does.
                if (_userOperationType == value)
                {
                    return;
                }

                _userOperationType = value;
                OnPropertyChanged(nameof(UserOperationType));
            }
        }

        #endregion

        #region 构造函数

        public LoginViewModel()
        {
            // Timers are built before commands so that any command, and the IsScanLogin setter,
            // can Start or Stop them without meeting a null field.
            InitData();
            InitCommand();
        }

        #endregion

        #region 初始化创建数据

        /// <summary>
        /// 初始化创建数据
        /// </summary>
        private void InitData()
        {
            // Each DispatcherTimeFunc result is stored back into its field, and every Start and
            // Stop elsewhere acts on these instances. The two countdowns and QR polling share the
            // same interval argument, while the popup timer is given 3.
            _timerRegisterCode = TimeClockFunction.DispatcherTimeFunc(_timerRegisterCode, 1, GetRegisterCodeTimeValue);
            _timerForgotCode = TimeClockFunction.DispatcherTimeFunc(_timerForgotCode, 1, GetForgotCodeTimeValue);
            _timerQrCode = TimeClockFunction.DispatcherTimeFunc(_timerQrCode, 1, GetTimerQrCodeValue);
            _timerPopupMessageQrCode =
                TimeClockFunction.DispatcherTimeFunc(_timerPopupMessageQrCode, 3, GetTimerPopupMessageQrCodeValue);
        }

        #endregion

        #region 初始化命令

        /// <summary>
        /// 初始化命令
        /// </summary>
        private void InitCommand()
        {
            /*初始化加载窗口*/
            LoadedWindowCommand = new DelegateCommand<Window>(LoadedWindow);
            /*获取验证码*/
            GetCodeCommand = new DelegateCommand(GetCode);
            /*登录*/
            LoginCommand = new DelegateCommand(HandLoginAsync);
            /*切换到注册界面*/
            SwitchRegisterCommand = new DelegateCommand(SwitchRegister);
            /*确认同意继续注册协议*/
            SureProtocolContinueCommand = new DelegateCommand(SureProtocol);
            /*切换到忘记密码界面*/
            ForgotPasswordCommand = new DelegateCommand(ForgotPassword);
            /*取消登录*/
            CancelLoginCommand = new DelegateCommand(CancelLogin);
            /*刷新二维码*/
            RefreshQrCodeCommand = new DelegateCommand(RefreshQrCode);
            /*查看用户协议*/
            WatchUserProtocolCommand = new DelegateCommand(WatchUserProtocol);
            /*登录注册验证并校验*/
            RegisterCheckCommand = new DelegateCommand(RegisterCheck);
            /*切换到用户登录界面*/
            SwitchLoginCommand = new DelegateCommand(SwitchLogin);
            /*返回二维码界面*/
            ReturnQrCodeCommand = new DelegateCommand(ReturnQrCode);
            /*确认设置密码*/
            SurePasswordCommand = new DelegateCommand(SurePassword);
            /*找回密码*/
            ForgotPasswordCheckCommand = new DelegateCommand(ForgotPasswordCheck);
        }

        #endregion

        #region 登录

        #region 初始化登录框

        /// <summary>
        /// 初始化加载窗口
        /// </summary>
        private void LoadedWindow(Window win)
        {
            // LoginWindow is kept for StartWindow, which closes it after opening the main window,
            // so a successful login requires this command to have run.
            LoginWindow = win;
            // The as cast leaves snackbar null when the window has no element named Snackbar.
            snackbar = win.FindName("Snackbar") as Snackbar;
            InitLogin();
        }

        /// <summary>
        /// 初始化登录页面
        /// </summary>
        private void InitLogin()
        {
            // When auto-login is saved, AutoLogin fills the fields itself, and the stored phone
            // and cleared password below are skipped.
            if (Settings.Default.IsAutoLogin)
            {
                AutoLogin();
                return;
            }

            /*绑定本地存储的用户名*/
            CellPhone = Settings.Default.UserName;
            // Only the phone number is restored from settings; for manual login the password field
            // always starts empty.
            LoginPassword = string.Empty;
        }

        /// <summary>
        /// 获取验证码
        /// </summary>
        private void GetCode()
        {
            // Phone validation runs first, so an empty or invalid number shows its message and the
            // sliding check is never opened.
            if (!CheckUserName())
            {
                return;
            }

            // SEND_SMS only goes into the check page address. Which SMS is actually sent after the
            // check is chosen in closeWindow from UserOperationType.
            ShowSlidingView(SlidingSendType.SEND_SMS);
        }

        #endregion

        #region 注册模块GetRegisterCodeTimeValue

        /// <summary>
        /// 获取注册验证码倒计时时间值
        /// </summary>
        private void GetRegisterCodeTimeValue()
        {
            // The post-decrement shows the current value and then lowers it. From 60, the first
            // tick shows the label with (60) and leaves 59. The tick that shows (1) leaves 0, and
            // the next tick resets through InitRegisterTimerData, so a full cycle takes 61 ticks.
            if (CodeRegisterTimeValue > 0)
            {
                CodeRegisterDescription = "获取验证码" + string.Format("({0})", CodeRegisterTimeValue--);
            }
            else
            {
                InitRegisterTimerData();
            }
        }

        /// <summary>
        /// 初始化注册验证码倒计时数据
        /// </summary>
        private void InitRegisterTimerData()
        {
            // Stopping first ends the ticks. The code button is re-enabled and the counter
            // restored to 60, so the next successful send starts a fresh cycle.
            _timerRegisterCode.Stop();
            IsRegisterCodeButtonEnabled = true;
            CodeRegisterTimeValue = 60;
            CodeRegisterDescription = "获取验证码";
        }

        #endregion

        #region 忘记密码倒计时函数GetForgotCodeTimeValue

        /// <summary>
        /// 获取忘记密码倒计时时间值
        /// </summary>
        private void GetForgotCodeTimeValue()
        {
            // This is the same countdown as the register one, but it is driven by _timerForgotCode
            // and its own counter, so the two panels' resend delays run independently.
            if (CodeForgotTimeValue > 0)
            {
                CodeForgotDescription = "获取验证码" + string.Format("({0})", CodeForgotTimeValue--);
            }
            else
            {
                InitForgotTimerData();
            }
        }

        /// <summary>
        /// 初始化忘记密码倒计时数据
        /// </summary>
        private void InitForgotTimerData()
        {
            // ForgotPassword also calls this, so entering the reset panel cancels any running
            // countdown and re-enables the code button.
            _timerForgotCode.Stop();
            IsForgotCodeButtonEnabled = true;
            CodeForgotTimeValue = 60;
            CodeForgotDescription = "获取验证码";
        }

        #endregion

        #region 二维码扫码函数GetTimerQrCodeValue

        /// <summary>
        /// 获取二维码扫码信息
        /// </summary>
        private async void GetTimerQrCodeValue()
        {
            // The poll sends the uuid from the last successful GetQrCodeContent; _codeData starts
            // as an empty string.
            var data = new
            {
                uuid = _codeData
            };
            // This handler runs on every tick as async void, so a slow response does not stop the
            // next tick from sending another request. ConfigureAwait(true) brings the continuation
            // back to the dispatcher, so the bound properties and the timer are touched there.
            var result = await GatewayFactory.PostAsync<object>(URLs.SSO.ScanStatus, data).ConfigureAwait(true);
            // Codes 700 and 704 end polling the same way. The timer stops, the scanned mark
            // clears, the code fades to 0.05 opacity behind a refresh button, and the panel moves
            // to PasswordLogin. RefreshQrCode reverses the fade and restarts polling.
            if (result.Code == 700)
            {
                _timerQrCode.Stop();
                IsScaned = false;
                IsShowRefreshQrCodeButton = true;
                QrCodeOpacity = 0.05;
                UserOperationType = UserOperationType.PasswordLogin;
                return;
            }

            // Codes 701 and 703 change nothing and leave the timer running, so polling goes on at
            // the next tick.
            if (result.Code == 701)
            {
                return;
            }

            // Code 702 only marks the code as scanned while polling continues; ReturnQrCode clears
            // that mark again.
            if (result.Code == 702)
            {
                IsScaned = true;
                return;
            }

            if (result.Code == 703)
            {
                return;
            }

            if (result.Code == 704)
            {
                _timerQrCode.Stop();
                IsScaned = false;
                IsShowRefreshQrCodeButton = true;
                QrCodeOpacity = 0.05;
                UserOperationType = UserOperationType.PasswordLogin;
                return;
            }

            // Code 200 carries the user JSON in Data. Auto-login is turned off and saved before
            // polling stops and StartWindow opens the main window.
            if (result.Code == 200)
            {
                /*保存配置数据,默认不开启自动登录*/
                Settings.Default.IsAutoLogin = false;
                Settings.Default.Save(new[] { "IsAutoLogin" });
                /*关闭定时器*/
                _timerQrCode.Stop();
                UserOperationType = UserOperationType.Loading;
                /*开启关闭窗口*/
                this.StartWindow<MainWindow>(result.Data as JObject);
                return;
            }

            // Any other code shows the message but does not stop the timer, so the same error can
            // reappear on later ticks.
            ErrorMessageReturn(result.Message);
        }

        /// <summary>
        /// 获取二维码内容
        /// </summary>
        private async void GetQrCodeContent()
        {
            // ConfigureAwait(false) lets the continuation run without returning to the captured
            // context, unlike the other requests in this class. A failed request returns early and
            // keeps the previous _codeData and QrCodeContent.
            var result = await GatewayFactory.PostAsync<object>(URLs.SSO.ScanContent).ConfigureAwait(false);

            if (!result.IsSuccess)
            {
                return;
            }

            // A null Data leaves _codeData null, which becomes an empty qrcode value in the
            // concatenation below.
            _codeData = result.Data?.ToString();
            // The QR text is the student download page with the uuid, the client type enum name
            // and the stored device ID appended unescaped. For example, uuid abc gives
            // qrcode=abc&clientType=WINDOWS_STU&deviceId= followed by Settings.Default.ID.
            QrCodeContent = AppSettings.Student + @"/download.html#/?qrcode=" + _codeData + @"&clientType=" +
                            ClientType.WINDOWS_STU + @"&deviceId=" + Settings.Default.ID;
        }

        #endregion

        #region 回退二维码界面

        /// <summary>
        /// 返回二维码界面
        /// </summary>
        private void ReturnQrCode()
        {
            // Clearing the scanned flag only returns the view to the code; polling and _codeData
            // are left as they are.
            IsScaned = false;
        }

        #endregion

        #region 手机号

        /// <summary>
        /// Holds the phone number used by every request here; StartWindow saves it as UserName
        /// after a successful login.
        /// </summary>
        private string _cellPhone;

        /// <summary>
        /// 手机号
        /// </summary>
        public string CellPhone
        {
            get => _cellPhone;
            set
            {
                if (string.Equals(_cellPhone, value, StringComparison.Ordinal))
                {
                    return;
                }

                _cellPhone = value;
                OnPropertyChanged(nameof(CellPhone));
            }
        }

        #endregion

        #region 密码

        /// <summary>
        /// InitLogin clears this to empty, AutoLogin fills it with a display mask, and a successful
        /// password reset sets it to null.
        /// </summary>
        private string _loginPassword;

        /// <summary>
        /// 密码
        /// </summary>
        public string LoginPassword
        {
            get => _loginPassword;
            set
            {
                if (string.Equals(_loginPassword, value, StringComparison.Ordinal))
                {
                    return;
                }

                _loginPassword = value;
                OnPropertyChanged(nameof(LoginPassword));
            }
        }

        #endregion

        #region 登录按钮是否可点击

        /// <summary>
        /// Starts true. HandLoginAsync and AutoLogin clear it while their request runs, and they
        /// and CancelLogin set it back.
        /// </summary>
        private bool _isLoginBtnEnabled = true;

        /// <summary>
        /// 登录按钮是否可点击
        /// </summary>
        public bool IsLoginBtnEnabled
        {
            get => _isLoginBtnEnabled;
            set
            {
                if (_isLoginBtnEnabled == value)
                {
                    return;
                }

                _isLoginBtnEnabled = value;
                OnPropertyChanged(nameof(IsLoginBtnEnabled));
            }
        }

        #endregion

        #region 是否扫码登录

        /// <summary>
        /// 扫码登录
        /// </summary>
        private bool _isScanLogin;

        public bool IsScanLogin
        {
            get => _isScanLogin;
            set
            {
                if (_isScanLogin == value)
                {
                    return;
                }

                _isScanLogin = value;
                // Turning scan login on requests fresh content and starts polling in the same
                // step. The request is not awaited, so the first tick may post the previous
                // _codeData. Turning it off only stops polling and leaves the code text and
                // refresh state unchanged.
                if (_isScanLogin)
                {
                    /*获取到二维码*/
                    GetQrCodeContent();
                    /*开启定时器*/
                    _timerQrCode.Start();
                }
                else
                {
                    /*停止定时器*/
                    _timerQrCode.Stop();
                }

                OnPropertyChanged(nameof(IsScanLogin));
            }
        }

        #endregion

        #region 是否显示二维码刷新按钮

        /// <summary>
        /// 是否显示二维码刷新按钮
        /// </summary>
        private bool _isShowRefreshQrCodeButton;

        public bool IsShowRefreshQrCodeButton
        {
            get => _isShowRefreshQrCodeButton;
            set
            {
                if (_isShowRefreshQrCodeButton == value)
                {
                    return;
                }

                _isShowRefreshQrCodeButton = value;
                OnPropertyChanged(nameof(IsShowRefreshQrCodeButton));
            }
        }

        #endregion

        #region 二维码刷新时不透明度

        /// <summary>
        /// 二维码刷新时不透明度
        /// </summary>
        private double _qrCodeOpacity = 1.0;

        public double QrCodeOpacity
        {
            get => _qrCodeOpacity;
            set
            {
                // Exact double comparison is enough here because the class only ever assigns the
                // literals 1.0 and 0.05.
                if (_qrCodeOpacity == value)
                {
                    return;
                }

                _qrCodeOpacity = value;
                OnPropertyChanged(nameof(QrCodeOpacity));
            }
        }

        #endregion

        #region 登录方式命令

        /// <summary>
        /// 初始化加载窗口
        /// </summary>
        private DelegateCommand<Window> _loadedWindowCommand;

        public DelegateCommand<Window> LoadedWindowCommand
        {
            get => _loadedWindowCommand;
            set
            {
                // Every command property is assigned once in InitCommand, and its setter only
                // notifies when a different instance is set.
                if (Equals(_loadedWindowCommand, value))
                {
                    return;
                }

                _loadedWindowCommand = value;
                OnPropertyChanged(nameof(LoadedWindowCommand));
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        private DelegateCommand _loginCommand;

        public DelegateCommand LoginCommand
        {
            get => _loginCommand;
            set
            {
                if (Equals(_loginCommand, value))
                {
                    return;
                }

                _loginCommand = value;
                OnPropertyChanged(nameof(LoginCommand));
            }
        }

        /// <summary>
        /// 取消登录按钮
        /// </summary>
        private DelegateCommand _cancelLoginCommand;

        public DelegateCommand CancelLoginCommand
        {
            get => _cancelLoginCommand;
            set
            {
                if (Equals(_cancelLoginCommand, value))
                {
                    return;
                }

                _cancelLoginCommand = value;
                OnPropertyChanged(nameof(CancelLoginCommand));
            }
        }

        /// <summary>
        /// 忘记密码
        /// </summary>
        private DelegateCommand _forgotPasswordCommand;

        public DelegateCommand ForgotPasswordCommand
        {
            get => _forgotPasswordCommand;
            set
            {
                if (Equals(_forgotPasswordCommand, value))
                {
                    return;
                }

                _forgotPasswordCommand = value;
                OnPropertyChanged(nameof(ForgotPasswordCommand));
            }
        }

        /// <summary>
        /// 切换到注册界面命令
        /// </summary>
        private DelegateCommand _switchRegisterCommand;

        public DelegateCommand SwitchRegisterCommand
        {
            get => _switchRegisterCommand;
            set
            {
                if (Equals(_switchRegisterCommand, value))
                {
                    return;
                }

                _switchRegisterCommand = value;
                OnPropertyChanged(nameof(SwitchRegisterCommand));
            }
        }

        /// <summary>
        /// 返回二维码界面
        /// </summary>
        private DelegateCommand _returnQrCodeCommand;

        public DelegateCommand ReturnQrCodeCommand
        {
            get => _returnQrCodeCommand;
            set
            {
                if (Equals(_returnQrCodeCommand, value))
                {
                    return;
                }

                _returnQrCodeCommand = value;
                OnPropertyChanged(nameof(ReturnQrCodeCommand));
            }
        }

        /// <summary>
        /// 刷新二维码
        /// </summary>
        private DelegateCommand _refreshQrCodeCommand;

        public DelegateCommand RefreshQrCodeCommand
        {
            get => _refreshQrCodeCommand;
            set
            {
                if (Equals(_refreshQrCodeCommand, value))
                {
                    return;
                }

                _refreshQrCodeCommand = value;
                OnPropertyChanged(nameof(RefreshQrCodeCommand));
            }
        }

        #endregion

        #region 登录按钮命令执行函数

        /// <summary>
        /// 登录
        /// </summary>
        private async void HandLoginAsync()
        {
            // The phone is checked first, then that the password is not blank. The first failure
            // shows its message and nothing is sent.
            if (!CheckUserName())
            {
                return;
            }

            if (!CheckPassword(LoginPassword))
            {
                return;
            }

            // The button stays disabled and the loading panel shown for the whole request. Every
            // branch below falls through to re-enabling the button at the end.
            IsLoginBtnEnabled = false;
            UserOperationType = UserOperationType.Loading;
            // The body carries the client type as its enum name and the device ID stored in
            // settings, just as the repeat login below does.
            var data = new
            {
                name = CellPhone,
                password = LoginPassword,
                clientType = ClientType.WINDOWS_STU.ToString(),
                deviceId = Settings.Default.ID
            };
            // Data is cast to JObject before success is checked, so userInfo is null whenever Data
            // is not a JSON object.
            var result = await GatewayFactory.PostAsync<object>(URLs.SSO.PasswordLogin, data).ConfigureAwait(true);
            var userInfo = result.Data as JObject;
            if (result.IsSuccess)
            {
                /*成功直接登录，失败可能原因：1.未注册，2.手机号写入错误，3.设备ID不一致*/
                this.StartWindow<MainWindow>(userInfo);
            }
            else
            {
                // Code 555 returns to the password panel and opens the sliding check with
                // LOGIN_REGISTER. Because the panel is then PasswordLogin, a successful check
                // makes closeWindow call this method again.
                if (result.Code.Equals(555))
                {
                    UserOperationType = UserOperationType.PasswordLogin;
                    ShowSlidingView(SlidingSendType.LOGIN_REGISTER);
                }
                else if (result.Code.Equals(666))
                {
                    // Code 666 asks the user with the server message. On confirmation the same
                    // credentials are posted again with repeatLogin set to true; otherwise the
                    // panel just returns to password login.
                    if (MessageDialog.Show(result.Message, MessageButtonCount.OkCancel) == MessageBoxResult.Yes)
                    {
                        var data1 = new
                        {
                            name = CellPhone,
                            password = LoginPassword,
                            clientType = ClientType.WINDOWS_STU.ToString(),
                            repeatLogin = true,
                            deviceId = Settings.Default.ID
                        };
                        var result1 = await GatewayFactory
                            .PostAsync<object>(URLs.SSO.PasswordLogin, data1).ConfigureAwait(true);
                        var userInfo1 = result1.Data as JObject;
                        if (result1.IsSuccess)
                        {
                            this.StartWindow<MainWindow>(userInfo1);
                        }
                        else
                        {
                            UserOperationType = UserOperationType.PasswordLogin;
                            ErrorMessageReturn(result1.Message);
                        }
                    }
                    else
                    {
                        UserOperationType = UserOperationType.PasswordLogin;
                    }
                }
                else
                {
                    // All other failures return to the password panel and show the server message.
                    UserOperationType = UserOperationType.PasswordLogin;
                    ErrorMessageReturn(result.Message);
                }
            }

            IsLoginBtnEnabled = true;
        }

        /// <summary>
        /// 实现自动登录功能
        /// </summary>
        private async void AutoLogin()
        {
            // The password field gets a fixed mask of eight asterisks for display only. The
            // AutoLogin request posts no body, so neither field is sent.
            IsLoginBtnEnabled = false;
            UserOperationType = UserOperationType.Loading;
            CellPhone = Settings.Default.UserName;
            LoginPassword = "********";
            var result = await GatewayFactory.PostAsync<object>(URLs.SSO.AutoLogin).ConfigureAwait(true);
            var userInfo = result.Data as JObject;
            if (result.IsSuccess)
            {
                this.StartWindow<MainWindow>(userInfo);
            }
            else
            {
                // On failure the message is shown, and the password panel appears with the stored
                // phone and the mask still filled in.
                ErrorMessageReturn(result.Message);
                UserOperationType = UserOperationType.PasswordLogin;
            }

            IsLoginBtnEnabled = true;
        }

        #endregion

        #region 取消登录按钮执行函数

        /// <summary>
        /// 取消登录
        /// </summary>
        private void CancelLogin()
        {
            // This only resets the panel and the button. A login request already awaiting in
            // HandLoginAsync keeps running and applies its result when it returns.
            UserOperationType = UserOperationType.PasswordLogin;
            IsLoginBtnEnabled = true;
        }

        #endregion

        #region 刷新二维码方式

        /// <summary>
        /// 刷新二维码
        /// </summary>
        private void RefreshQrCode()
        {
            // Polling restarts before the new content request finishes, as in the IsScanLogin
            // setter. Hiding the button and restoring full opacity undoes the 700 and 704 branches
            // of GetTimerQrCodeValue.
            _timerQrCode.Start();
            GetQrCodeContent();
            IsShowRefreshQrCodeButton = false;
            QrCodeOpacity = 1.0;
        }

        #endregion

        #region 切换注册方式

        /// <summary>
        /// 切换到注册界面
        /// </summary>
        private void SwitchRegister()
        {
            // Only the panel changes; the register fields and countdown keep whatever values they
            // had.
            UserOperationType = UserOperationType.Register;
        }

        #endregion

        #region 切换忘记密码方式

        /// <summary>
        /// 切换到忘记密码
        /// </summary>
        private void ForgotPassword()
        {
            // Entering the reset panel cancels any forgot countdown and clears the code and both
            // new passwords. The phone number is kept for the request.
            UserOperationType = UserOperationType.ForgotPassword;
            InitForgotTimerData();
            VerificationForgotCode = string.Empty;
            ForgotPassword1 = string.Empty;
            ForgotPassword2 = string.Empty;
        }

        #endregion
        
        #endregion


        #region 注册

        #region 获取验证码

        #region 注册验证码倒计时秒数

        /// <summary>
        /// Starts at 60, and InitRegisterTimerData resets it to 60; each countdown tick lowers it
        /// by one.
        /// </summary>
        private int _codeRegisterTimeValue = 60;

        /// <summary>
        /// 注册验证码倒计时秒数
        /// </summary>
        public int CodeRegisterTimeValue
        {
            get => _codeRegisterTimeValue;
            set
            {
                if (_codeRegisterTimeValue == value)
                {
                    return;
                }

                _codeRegisterTimeValue = value;
                OnPropertyChanged(nameof(CodeRegisterTimeValue));
            }
        }

        #endregion

        #region 验证码按钮描述

        /// <summary>
        /// 验证码按钮描述
        /// </summary>
        private string _codeRegisterDescription = "获取验证码";

        public string CodeRegisterDescription
        {
            get => _codeRegisterDescription;
            set
            {
                if (string.Equals(_codeRegisterDescription, value, StringComparison.Ordinal))
                {
                    return;
                }

                _codeRegisterDescription = value;
                OnPropertyChanged(nameof(CodeRegisterDescription));
            }
        }

        #endregion

        #region 注册验证码

        private string _verificationRegisterCode;

        /// <summary>
        /// 注册验证码
        /// </summary>
        public string VerificationRegisterCode
        {
            get => _verificationRegisterCode;
            set
            {
                if (string.Equals(_verificationRegisterCode, value, StringComparison.Ordinal))
                {
                    return;
                }

                _verificationRegisterCode = value;
                OnPropertyChanged(nameof(VerificationRegisterCode));
            }
        }

        #endregion

        #region 是否同意协议

        /// <summary>
        /// 是否同意协议
        /// </summary>
        private bool _isAgreeUserProtocol;

        public bool IsAgreeUserProtocol
        {
            get => _isAgreeUserProtocol;
            set
            {
                if (_isAgreeUserProtocol == value)
                {
                    return;
                }

                _isAgreeUserProtocol = value;
                OnPropertyChanged(nameof(IsAgreeUserProtocol));
            }
        }

        #endregion

        #region 返回老师端协议路径

        private string _teacherProtocol;

        /// <summary>
        /// 返回老师端的链接路径
        /// </summary>
        public string TeacherProtocol
        {
            get => _teacherProtocol;
            set
            {
                if (string.Equals(_teacherProtocol, value, StringComparison.Ordinal))
                {
                    return;
                }

                _teacherProtocol = value;
                OnPropertyChanged(nameof(TeacherProtocol));
            }
        }
        #endregion

        #endregion

        #region 注册按钮是否可点击

        /// <summary>
        /// 注册按钮是否可点击
        /// </summary>
        private bool _isRegisterCodeButtonEnabled = true;

        /// <summary>
        /// Cleared once a register SMS is sent; the countdown sets it back to true when it runs
        /// out.
        /// </summary>
        public bool IsRegisterCodeButtonEnabled
        {
            get => _isRegisterCodeButtonEnabled;
            set
            {
                if (_isRegisterCodeButtonEnabled == value)
                {
                    return;
                }

                _isRegisterCodeButtonEnabled = value;
                OnPropertyChanged(nameof(IsRegisterCodeButtonEnabled));
            }
        }

        #endregion

        #region 注册按钮是否可点击

        /// <summary>
        /// 注册按钮是否可点击
        /// </summary>
        private bool _isRegisterButtonEnabled = true;

        /// <summary>
        /// Guards RegisterCheck against repeated submits while its request is pending.
        /// </summary>
        public bool IsRegisterButtonEnabled
        {
            get => _isRegisterButtonEnabled;
            set
            {
                if (_isRegisterButtonEnabled == value)
                {
                    return;
                }

                _isRegisterButtonEnabled = value;
                OnPropertyChanged(nameof(IsRegisterButtonEnabled));
            }
        }

        #endregion

        #region 注册时相关命令

        /// <summary>
        /// 获取验证码
        /// </summary>
        private DelegateCommand _getCodeCommand;

        public DelegateCommand GetCodeCommand
        {
            get => _getCodeCommand;
            set
            {
                if (Equals(_getCodeCommand, value))
                {
                    return;
                }

                _getCodeCommand = value;
                OnPropertyChanged(nameof(GetCodeCommand));
            }
        }

        /// <summary>
        /// 查看用户协议
        /// </summary>
        private DelegateCommand _watchUserProtocolCommand;

        public DelegateCommand WatchUserProtocolCommand
        {
            get => _watchUserProtocolCommand;
            set
            {
                if (Equals(_watchUserProtocolCommand, value))
                {
                    return;
                }

                _watchUserProtocolCommand = value;
                OnPropertyChanged(nameof(WatchUserProtocolCommand));
            }
        }

        /// <summary>
        /// 登录注册验证并校验
        /// </summary>
        private DelegateCommand _registerCheckCommand;

        public DelegateCommand RegisterCheckCommand
        {
            get => _registerCheckCommand;
            set
            {
                if (Equals(_registerCheckCommand, value))
                {
                    return;
                }

                _registerCheckCommand = value;
                OnPropertyChanged(nameof(RegisterCheckCommand));
            }
        }

        /// <summary>
        /// 切换到登录界面
        /// </summary>
        private DelegateCommand _switchLoginCommand;

        public DelegateCommand SwitchLoginCommand
        {
            get => _switchLoginCommand;
            set
            {
                if (Equals(_switchLoginCommand, value))
                {
                    return;
                }

                _switchLoginCommand = value;
                OnPropertyChanged(nameof(SwitchLoginCommand));
            }
        }

        #endregion

        #region 处理方法

        #region 查看用户协议

        /// <summary>
        /// 查看用户协议
        /// </summary>
        private void WatchUserProtocol()
        {
            // Only the panel changes; SureProtocol later records agreement and returns to
            // Register.
            UserOperationType = UserOperationType.UserProtocol;
        }

        /// <summary>
        /// 用户协议地址路径
        /// </summary>
        public string UserProtocol =>
            @"pack://application:,,,/Resources/Pages/Protocol.html?" +
            Uri.EscapeDataString(URLs.User.GetUserProtocol);

        #endregion

        #region 注册校验注册信息

        /// <summary>
        /// 登录注册
        /// </summary>
        private async void RegisterCheck()
        {
            // The phone is checked first, then the code, then the agreement. Each check stops at
            // the first failure and shows its message.
            if (!CheckUserName())
            {
                return;
            }

            if (!CheckVerifyCode(VerificationRegisterCode))
            {
                return;
            }

            if (!IsAgreeUserProtocol)
            {
                ErrorMessageReturn("请阅读并同意协议");
                return;
            }

            /*避免多次连续点击验证码按钮*/
            IsRegisterButtonEnabled = false;
            // The body sends the phone as name along with the SMS code, client type, device ID and
            // the agreement flag, which is always true by this point.
            var data = new
            {
                name = CellPhone,
                captchaCode = VerificationRegisterCode,
                clientType = ClientType.WINDOWS_STU.ToString(),
                deviceId = Settings.Default.ID,
                agree = IsAgreeUserProtocol
            };
            var result = await GatewayFactory.PostAsync<object>(URLs.SSO.Register, data).ConfigureAwait(true);
            var userInfo = result.Data as JObject;
            if (result.IsSuccess)
            {
                // Success hands the user JSON to CheckEnterMainView, which may stop at password
                // setup instead of opening the main window.
                CheckEnterMainView(userInfo);
            }
            else
            {
                ErrorMessageReturn(result.Message);
            }

            // The register button is re-enabled after either outcome.
            IsRegisterButtonEnabled = true;
        }

        /// <summary>
        /// 根据用户是否已设置密码跳转并记录用户信息
        /// </summary>
        /// <param name="job">记录获取信息</param>
        private void CheckEnterMainView(JObject job)
        {
            /*记录用户信息*/
            GetUserInfo(job);
            /*跳转到密码设置界面*/
            if (!job.Value<bool>("hasPwd"))
            {
                // Token and switches are recorded before this panel switch, so the session exists
                // while the password is set. A missing hasPwd reads as false and also leads here.
                UserOperationType = UserOperationType.SettingPassword;
                return;
            }

            /*登录成功*/
            this.StartWindow<MainWindow>(job);
        }

        /// <summary>
        /// 获取设置加载系统
        /// </summary>
        /// <param name="job">用户信息</param>
        private static void GetUserInfo(JObject job)
        {
            // A null job skips all recording; the callers pass the result of an as cast, which can
            // be null. Otherwise the authorization value is the trimmed tokenHead, one space and
            // accessToken, e.g. "Bearer " and abc give "Bearer abc".
            if (job == null)
            {
                return;
            }

            /*如果未激活，则显示修改密码*/
            if (!job.Value<bool>("activate"))
            {
                // JObject.Value<bool> returns false for a missing key, so an absent activate also
                // sets this switch. Both switches are process-wide AppContext flags that this
                // class only ever sets to true.
                AppContext.SetSwitch("User.Login.ChangePassword", true);
            }

            /*查看并显示提示*/
            if (job.Value<bool>("showTips"))
            {
                AppContext.SetSwitch("User.Login.ShowTips", true);
            }

            /*记录用户登录信息到授权信息中*/
            AuthorizationProvider.Invalidate(string.Concat(job.Value<string>("tokenHead").Trim(), " ",
                job.Value<string>("accessToken")));
        }

        #endregion

        #region 切换登录模块

        /// <summary>
        /// 切换到登录界面
        /// </summary>
        private void SwitchLogin()
        {
            // Only the panel changes; typed registration data stays in place.
            UserOperationType = UserOperationType.PasswordLogin;
        }

        #endregion

        #endregion

        #endregion


        #region 设置密码

        #region 密码1

        /// <summary>
        /// Starts as an empty string, while the reset passwords start null; CheckSettingPassword
        /// treats both as blank.
        /// </summary>
        private string _password1 = string.Empty;

        /// <summary>
        /// 密码1
        /// </summary>
        public string Password1
        {
            get => _password1;
            set
            {
                if (string.Equals(_password1, value, StringComparison.Ordinal))
                {
                    return;
                }

                _password1 = value;
                OnPropertyChanged(nameof(Password1));
            }
        }

        #endregion

        #region 密码2

        private string _password2 = string.Empty;

        /// <summary>
        /// 密码2
        /// </summary>
        public string Password2
        {
            get => _password2;
            set
            {
                if (string.Equals(_password2, value, StringComparison.Ordinal))
                {
                    return;
                }

                _password2 = value;
                OnPropertyChanged(nameof(Password2));
            }
        }

        #endregion

        #region 密码按钮是否可点击

        /// <summary>
        /// 密码按钮是否可点击
        /// </summary>
        private bool _isSettingPwdEnabled = true;

        public bool IsSettingPwdEnabled
        {
            get => _isSettingPwdEnabled;
            set
            {
                if (_isSettingPwdEnabled == value)
                {
                    return;
                }

                _isSettingPwdEnabled = value;
                OnPropertyChanged(nameof(IsSettingPwdEnabled));
            }
        }

        #endregion

        #region 密码命令

        /// <summary>
        /// 确认设置密码
        /// </summary>
        private DelegateCommand _surePasswordCommand;

        public DelegateCommand SurePasswordCommand
        {
            get => _surePasswordCommand;
            set
            {
                if (Equals(_surePasswordCommand, value))
                {
                    return;
                }

                _surePasswordCommand = value;
                OnPropertyChanged(nameof(SurePasswordCommand));
            }
        }

        #endregion

        #region 设置密码

        /// <summary>
        /// 设置密码
        /// </summary>
        private async void SurePassword()
        {
            // Both entries must pass the same format check before they are compared, so the
            // mismatch message appears only for two well-formed passwords.
            if (!CheckSettingPassword(Password1))
            {
                return;
            }

            if (!CheckSettingPassword(Password2))
            {
                return;
            }

            if (Password1 != Password2)
            {
                ErrorMessageReturn("两次密码输入不一致");
                return;
            }

            IsSettingPwdEnabled = false;
            var data = new
            {
                password = Password1
            };
            // The body holds only the new password, with no phone or code.
            var result = await GatewayFactory.PostAsync<object>(URLs.SSO.SettingPassword, data).ConfigureAwait(true);
            var userInfo = result.Data as JObject;
            // Success logs straight in with the returned JSON; on failure the panel stays on
            // password setup.
            if (result.IsSuccess)
            {
                /*登录成功*/
                this.StartWindow<MainWindow>(userInfo);
            }
            else
            {
                ErrorMessageReturn(result.Message);
            }

            IsSettingPwdEnabled = true;
        }

        #endregion

        #endregion


        #region 获取忘记密码

        #region 忘记验证码倒计时秒数

        /// <summary>
        /// 忘记密码验证码倒计时秒数
        /// </summary>
        private int _codeForgotTimeValue = 60;

        /// <summary>
        /// Works like the register counter: it starts at 60, InitForgotTimerData resets it, and the
        /// forgot tick lowers it.
        /// </summary>
        public int CodeForgotTimeValue
        {
            get => _codeForgotTimeValue;
            set
            {
                if (_codeForgotTimeValue == value)
                {
                    return;
                }

                _codeForgotTimeValue = value;
                OnPropertyChanged(nameof(CodeForgotTimeValue));
            }
        }

        #endregion

        #region 验证码按钮描述

        /// <summary>
        /// 验证码按钮描述
        /// </summary>
        private string _codeForgotDescription = "获取验证码";

        public string CodeForgotDescription
        {
            get => _codeForgotDescription;
            set
            {
                if (string.Equals(_codeForgotDescription, value, StringComparison.Ordinal))
                {
                    return;
                }

                _codeForgotDescription = value;
                OnPropertyChanged(nameof(CodeForgotDescription));
            }
        }

        #endregion

        #region 忘记密码验证码

        /// <summary>
        /// 忘记密码验证码
        /// </summary>
        private string _verificationForgotCode;

        public string VerificationForgotCode
        {
            get => _verificationForgotCode;
            set
            {
                if (string.Equals(_verificationForgotCode, value, StringComparison.Ordinal))
                {
                    return;
                }

                _verificationForgotCode = value;
                OnPropertyChanged(nameof(VerificationForgotCode));
            }
        }

        #endregion

        #region 忘记密码1

        /// <summary>
        /// 忘记密码1
        /// </summary>
        private string _forgotPassword1;

        public string ForgotPassword1
        {
            get => _forgotPassword1;
            set
            {
                if (string.Equals(_forgotPassword1, value, StringComparison.Ordinal))
                {
                    return;
                }

                _forgotPassword1 = value;
                OnPropertyChanged(nameof(ForgotPassword1));
            }
        }

        #endregion

        #region 忘记密码2

        /// <summary>
        /// 忘记密码2
        /// </summary>
        private string _forgotPassword2;

        public string ForgotPassword2
        {
            get => _forgotPassword2;
            set
            {
                if (string.Equals(_forgotPassword2, value, StringComparison.Ordinal))
                {
                    return;
                }

                _forgotPassword2 = value;
                OnPropertyChanged(nameof(ForgotPassword2));
            }
        }

        #endregion

        #region 忘记密码验证码按钮是否可点击

        /// <summary>
        /// 忘记密码验证码按钮是否可点击
        /// </summary>
        private bool _isForgotCodeButtonEnabled = true;

        /// <summary>
        /// Cleared once a reset SMS is sent; the forgot countdown sets it back to true when it runs
        /// out.
        /// </summary>
        public bool IsForgotCodeButtonEnabled
        {
            get => _isForgotCodeButtonEnabled;
            set
            {
                if (_isForgotCodeButtonEnabled == value)
                {
                    return;
                }

                _isForgotCodeButtonEnabled = value;
                OnPropertyChanged(nameof(IsForgotCodeButtonEnabled));
            }
        }

        #endregion

        #region 忘记密码确定按钮是否可点击

        /// <summary>
        /// 忘记密码确定按钮是否可点击
        /// </summary>
        private bool _isForgotButtonSureEnabled = true;

        public bool IsForgotButtonSureEnabled
        {
            get => _isForgotButtonSureEnabled;
            set
            {
                if (_isForgotButtonSureEnabled == value)
                {
                    return;
                }

                _isForgotButtonSureEnabled = value;
                OnPropertyChanged(nameof(IsForgotButtonSureEnabled));
            }
        }

        #endregion

        #region 忘记密码验证

        /// <summary>
        /// 忘记密码验证并校验
        /// </summary>
        private DelegateCommand _forgotPasswordCheckCommand;

        public DelegateCommand ForgotPasswordCheckCommand
        {
            get => _forgotPasswordCheckCommand;
            set
            {
                if (Equals(_forgotPasswordCheckCommand, value))
                {
                    return;
                }

                _forgotPasswordCheckCommand = value;
                OnPropertyChanged(nameof(ForgotPasswordCheckCommand));
            }
        }

        /// <summary>
        /// 找回密码
        /// </summary>
        private async void ForgotPasswordCheck()
        {
            // Five checks run in order: phone, code, both new passwords, then equality. The first
            // failure shows its message.
            if (!CheckUserName())
            {
                return;
            }

            if (!CheckVerifyCode(VerificationForgotCode))
            {
                return;
            }

            if (!CheckSettingPassword(ForgotPassword1))
            {
                return;
            }

            if (!CheckSettingPassword(ForgotPassword2))
            {
                return;
            }

            if (ForgotPassword1 != ForgotPassword2)
            {
                ErrorMessageReturn("两次密码输入不一致");
                return;
            }

            /*避免多次点击发送重复命令*/
            IsForgotButtonSureEnabled = false;
            // The reset request sends the new password, the phone as mobile and the SMS code; it
            // does not log in.
            var data = new
            {
                newPassword = ForgotPassword1,
                mobile = CellPhone,
                captchaCode = VerificationForgotCode,
            };
            var result = await GatewayFactory.PostAsync<object>(URLs.SSO.ForgotPassword, data).ConfigureAwait(true);
            if (result.IsSuccess)
            {
                // After a reset the user returns to password login with the password field set to
                // null, so the new password must be typed again.
                UserOperationType = UserOperationType.PasswordLogin;
                LoginPassword = null;
            }
            else
            {
                ErrorMessageReturn(result.Message);
            }

            IsForgotButtonSureEnabled = true;
        }

        #endregion

        #endregion


        #region 用户协议页

        #region 用户协议同意继续执行

        /// <summary>
        /// 用户同意协议并开启注册
        /// </summary>
        private DelegateCommand _sureProtocolContinueCommand;

        public DelegateCommand SureProtocolContinueCommand
        {
            get => _sureProtocolContinueCommand;
            set
            {
                if (Equals(_sureProtocolContinueCommand, value))
                {
                    return;
                }

                _sureProtocolContinueCommand = value;
                OnPropertyChanged(nameof(SureProtocolContinueCommand));
            }
        }

        private void SureProtocol()
        {
            // Agreeing on the protocol panel ticks the agreement and returns to registration,
            // where RegisterCheck requires it.
            IsAgreeUserProtocol = true;
            UserOperationType = UserOperationType.Register;
        }

        #endregion

        #endregion

        #region 检查模块

        #region 检查手机号码

        /// <summary>
        /// 检查手机号码
        /// </summary>
        /// <returns></returns>
        private bool CheckUserName()
        {
            // IsNullOrWhiteSpace treats null, empty and spaces alike. WrongInfo is set before
            // ErrorMessageReturn sets it again to the same value, so only one notification fires.
            if (string.IsNullOrWhiteSpace(CellPhone))
            {
                WrongInfo = "手机号不能为空";
                ErrorMessageReturn(WrongInfo);
                return false;
            }

            // The pattern describes a 1, then a digit from 3 to 9, then nine more digits, eleven
            // characters in all. So 13912345678 fits it and 12912345678 does not; the 11 is passed
            // along to StringFormatType.
            if (!StringFormatType.ValidationResult(CellPhone, "1[3-9]\\d{9}", 11))
            {
                WrongInfo = "无效的手机号";
                ErrorMessageReturn(WrongInfo);
                return false;
            }

            return true;
        }

        #endregion

        #region 检查验证码

        /// <summary>
        /// 检查验证码
        /// </summary>
        /// <param name="verificationCode"></param>
        /// <returns></returns>
        private bool CheckVerifyCode(string verificationCode)
        {
            if (string.IsNullOrWhiteSpace(verificationCode))
            {
                WrongInfo = "验证码不能为空";
                ErrorMessageReturn(WrongInfo);
                return false;
            }

            // The pattern accepts an optional - or + sign, then digits, then an optional decimal
            // part, so both 123456 and +123456 fit it. The 6 is passed along to StringFormatType.
            if (!StringFormatType.ValidationResult(verificationCode, "^(\\-|\\+?)\\d+(\\.\\d+)?$", 6))
            {
                WrongInfo = "无效的验证码";
                ErrorMessageReturn(WrongInfo);
                return false;
            }

            return true;
        }

        #endregion

        #region 检查密码

        /// <summary>
        /// 检查密码
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        private bool CheckPassword(string password)
        {
            // Login only requires a non-blank password; format rules apply only when a password is
            // being set.
            if (string.IsNullOrWhiteSpace(password))
            {
                WrongInfo = "密码不能为空";
                ErrorMessageReturn(WrongInfo);
                return false;
            }

            return true;
        }

        #endregion

        #region 检查设置密码

        /// <summary>
        /// 检查设置密码
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        private bool CheckSettingPassword(string password)
        {
            if (string.IsNullOrWhiteSpace(password))
            {
                WrongInfo = "密码不能为空";
                ErrorMessageReturn(WrongInfo);
                return false;
            }

            // The two lookaheads reject strings with no digit or no ASCII letter, and the body
            // bans whitespace and the common CJK range. So abc12345 fits, while abcdefgh and
            // 12345678 do not. The 8 is passed along to StringFormatType.
            if (!StringFormatType.ValidationResult(password, "^(?![^\\d]+$)(?![^a-zA-Z]+$)[^\\u4e00-\\u9fa5\\s]+$", 8))
            {
                WrongInfo = "密码至少8位且必须含有字母和数字";
                ErrorMessageReturn(WrongInfo);
                return false;
            }

            return true;
        }

        #endregion

        #endregion

        #region 调用页面

        /// <summary>
        /// 页面展示图形滑动验证
        /// </summary>
        /// <param name="sendType">发送验证码类型</param>
        private void ShowSlidingView(SlidingSendType sendType)
        {
            // The check page lives under the teacher base address. The phone goes in unescaped,
            // and the enum is appended by its name, e.g. captchaVerify=LOGIN_REGISTER.
            Address = AppSettings.Teacher +
                      "/checkpageH5.html#/?cellphone=" + CellPhone +
                      "&captchaVerify=" + sendType +
                      "&type=window";
            // A new browser window is made on each call and replaces the one in the field that
            // closeWindow later closes.
            slidingWebBrowser = new SlidingWebBrowser();
            // If a LoginStart window is open, the first one becomes the owner, so the dialog stays
            // tied to the login window.
            var currentView = Application.Current.Windows.OfType<LoginStart>().FirstOrDefault();
            if (currentView != null)
            {
                slidingWebBrowser.Owner = currentView;
            }

            slidingWebBrowser.InitData(_address, this);
            // ShowDialog blocks this method until the dialog closes, so the caller only continues
            // after that.
            slidingWebBrowser.ShowDialog();
        }

        #endregion

        #region 关闭滑动验证码窗口

        /// <summary>
        /// 是否发送成功并更新注册内容页
        /// </summary>
        /// <param name="obj"></param>
        public async void closeWindow(object obj)
        {
            // The dialog stored by ShowSlidingView is closed first, so this method relies on that
            // one having run. A null result ends here without any message.
            slidingWebBrowser.Close();

            if (obj == null)
            {
                return;
            }

            // The result's string is parsed as JSON and only its flag field is read. A missing
            // flag reads as false and shows the failure message.
            var flag = (JsonConvert.DeserializeObject(obj?.ToString()) as JObject).Value<bool>("flag");

            if (flag)
            {
                /*此验证是为获取验证码*/
                if (UserOperationType == UserOperationType.Register)
                {
                    // In the register panel the SMS is sent as LOGIN_REGISTER. On success the code
                    // button is disabled and the register countdown started, which re-enables the
                    // button when it runs out.
                    var data = new
                    {
                        mobile = CellPhone,
                        smsType = CaptchaType.LOGIN_REGISTER.ToString(),
                    };
                    var result = await GatewayFactory.PostAsync<object>(URLs.SSO.SendCaptcha, data)
                        .ConfigureAwait(true);
                    if (result.IsSuccess)
                    {
                        /*倒计时60s后可重新获取验证码*/
                        IsRegisterCodeButtonEnabled = false;
                        _timerRegisterCode.Start();
                    }
                    else
                    {
                        ErrorMessageReturn(result.Message);
                    }
                }
                else if (UserOperationType == UserOperationType.ForgotPassword)
                {
                    // The reset panel sends CHANGE_PASSWORD and runs the separate forgot countdown
                    // instead.
                    var data = new
                    {
                        mobile = CellPhone,
                        smsType = CaptchaType.CHANGE_PASSWORD.ToString(),
                    };
                    var result = await GatewayFactory.PostAsync<object>(URLs.SSO.SendCaptcha, data)
                        .ConfigureAwait(true);
                    if (result.IsSuccess)
                    {
                        /*倒计时60s后可重新获取验证码*/
                        IsForgotCodeButtonEnabled = false;
                        _timerForgotCode.Start();
                    }
                    else
                    {
                        ErrorMessageReturn(result.Message);
                    }
                }
                else
                {
                    // Any other panel, such as password login after a 555 reply, retries the login
                    // with the current fields.
                    HandLoginAsync();
                }
            }
            else
            {
                ErrorMessageReturn("获取失败");
            }
        }

        #endregion

        #region 错误信息提示框

        /// <summary>
        /// 警告信息返回内容
        /// </summary>
        /// <param name="errorMsg"></param>
        private void ErrorMessageReturn(string errorMsg)
        {
            // Every error funnels through here: WrongInfo supplies the popup text and
            // ShowSnackBarMessage shows it.
            WrongInfo = errorMsg;
            ShowSnackBarMessage();
        }

        /// <summary>
        /// 展示错误信息弹窗
        /// </summary>
        private void ShowSnackBarMessage()
        {
            // The counter is reset to 0 on every showing, so the first timer tick after this hides
            // the popup.
            popupMessageTimes = 0;
            _timerPopupMessageQrCode.Start();
            IsShowPopupMessage = true;
        }

        /// <summary>
        /// 获取信息弹窗定时任务
        /// </summary>
        private void GetTimerPopupMessageQrCodeValue()
        {
            // Each tick lowers the counter until it is not above zero, then stops the timer and
            // hides the popup. With the 0 set by ShowSnackBarMessage, this happens on the first
            // tick.
            if (popupMessageTimes <= 0)
            {
                _timerPopupMessageQrCode.Stop();
                IsShowPopupMessage = false;
                return;
            }

            popupMessageTimes--;
        }

        #endregion

        #region 开启窗体关闭登录页

        ///<summary>
        ///打开窗口如果实现逻辑关系则关闭登录页面
        ///</summary>
        /// <param name="job">需要记录的json信息</param>
        /// <typeparam name="TWindow">需要打开的窗体</typeparam>
        private void StartWindow<TWindow>(JObject job) where TWindow : Window, new()
        {
            // The user JSON is recorded before the window switch, so the token and switches are in
            // place when MainWindow is created.
            GetUserInfo(job);
            // InitLogin and AutoLogin restore the phone saved here next time, and IsAutoLogin is
            // saved with whatever value it currently has.
            Settings.Default.UserName = CellPhone;
            Settings.Default.Save(new[] { "UserName", "IsAutoLogin" });
            // Opening and closing are queued on the dispatcher and run later; if Dispatcher is
            // null, no window is opened or closed.
            Application.Current.Dispatcher?.BeginInvoke(new Action(() =>
            {
                /*此处因为需要关闭当前登录按钮，不能使用消息传递*/
                new TWindow().Show();
                // LoginWindow is the window captured by LoadedWindow, and it closes only after the
                // new window has been shown.
                LoginWindow.Close();
            }));
        }

        #endregion

        #region 参数

        /// <summary>
        /// 登录窗口
        /// </summary>
        private Window LoginWindow;

        /// <summary>
        /// 消息弹窗
        /// </summary>
        private static Snackbar snackbar;

        /// <summary>
        /// 图形验证码框
        /// </summary>
        private SlidingWebBrowser slidingWebBrowser;

        /// <summary>
        /// 注册验证码倒计时
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _timerRegisterCode;

        /// <summary>
        /// 忘记密码倒计时
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _timerForgotCode;

        /// <summary>
        /// 监听是否扫码定时器
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _timerQrCode;

        /// <summary>
        /// 信息弹窗定时任务
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _timerPopupMessageQrCode;

        /// <summary>
        /// 扫码时,二维码的数据值
        /// </summary>
        private string _codeData = string.Empty;

        /// <summary>
        /// 消息弹窗展示次数，次数用完后消失
        /// </summary>
        private int popupMessageTimes = 3;

        #endregion
    }
}
