/*
 * Backs the student personal-center page. It holds bindable profile fields and sends edits of
 * avatar, nickname, gender, real name, area and followed subjects to gateway endpoints. It also
 * drives the password and phone-number change steps. Each edit popup pairs an editable value,
 * copied in by OpenedPopup, with a Show value that SureBase writes back only after the server
 * reports success. Phone steps go through a modal slider window whose result arrives in
 * closeWindow, which requests an SMS code and starts a countdown. A static instance and a static
 * Snackbar serve the static helpers, so LoadedUserControl must run before any message or
 * navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CefSharp.Wpf;
using DesktopUniversalCustomControl.CustomView.MsgDlg;
using AlriRa.Chromium;
using AlriRa.ComponentModel;
using AlriRa.Diagnostics;
using AlriRa.Logger;
using AlriRa.Windows;
using AlriRa.Windows.Controls;
using AlriRa.Student.Communal;
using AlriRa.Student.Models;
using AlriRa.Student.Models.LoginRegister;
using AlriRa.Student.Models.PersonalCenter;
using AlriRa.Student.Net.Http;
using AlriRa.Student.Properties;
using AlriRa.Student.Windows.Views;
using AlriRa.Net.Gateways;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using MaterialDesignThemes.Wpf;

namespace AlriRa.Student.ViewModels.PersonalCenter
{
    /// <summary>
    /// The constructor creates all commands once. The view binds to the many notifying properties
    /// below, and private handlers change them in response to commands, popup events and finished
    /// gateway calls.
    /// </summary>
    public class PersonalCenterViewModel : ViewModelBase
    {
        #region Commands
        /// <summary>
        /// 退出当前用户
        /// </summary>
        private DelegateCommand exitCurrentUserCommand;
        /// <summary>
        /// Every command property follows one pattern: the setter returns early when the same
        /// instance is assigned, so PropertyChanged fires only on a real replacement. Each property
        /// is assigned once, from InitCommand.
        /// </summary>
        public DelegateCommand ExitCurrentUserCommand
        {
            get
            {
                return exitCurrentUserCommand;
            }
            set
            {
                if (object.Equals(exitCurrentUserCommand, value)) { return; }
                exitCurrentUserCommand = value;
                OnPropertyChanged(nameof(ExitCurrentUserCommand));
            }
        }
        /// <summary>
        /// 返回
        /// </summary>
        private DelegateCommand returnBackCommand;
        public DelegateCommand ReturnBackCommand
        {
            get
            {
                return returnBackCommand;
            }
            set
            {
                if (object.Equals(returnBackCommand, value)) { return; }
                returnBackCommand = value;
                OnPropertyChanged(nameof(ReturnBackCommand));
            }
        }
        /// <summary>
        /// Combobox省数据即将改变Command
        /// </summary>
        private DelegateCommand provinceSelectionChangedCommand;
        public DelegateCommand ProvinceSelectionChangedCommand
        {
            get
            {
                return provinceSelectionChangedCommand;
            }
            set
            {
                if (object.Equals(provinceSelectionChangedCommand, value)) { return; }
                provinceSelectionChangedCommand = value;
                OnPropertyChanged(nameof(ProvinceSelectionChangedCommand));
            }
        }
        /// <summary>
        /// Combobox市数据即将改变Command
        /// </summary>
        private DelegateCommand levelCitySelectionChangedCommand;
        public DelegateCommand LevelCitySelectionChangedCommand
        {
            get
            {
                return levelCitySelectionChangedCommand;
            }
            set
            {
                if (object.Equals(levelCitySelectionChangedCommand, value)) { return; }
                levelCitySelectionChangedCommand = value;
                OnPropertyChanged(nameof(LevelCitySelectionChangedCommand));
            }
        }
        /// <summary>
        /// Combobox县数据即将改变Command
        /// </summary>
        private DelegateCommand countryCitySelectionChangedCommand;
        public DelegateCommand CountryCitySelectionChangedCommand
        {
            get { return countryCitySelectionChangedCommand; }
            set
            {
                if (object.Equals(countryCitySelectionChangedCommand, value)) return;
                countryCitySelectionChangedCommand = value;
                OnPropertyChanged(nameof(CountryCitySelectionChangedCommand));
            }
        }
        /// <summary>
        /// Loaded个人中心加载命令
        /// </summary>
        private DelegateCommand<UserControl> loadedPersonalCommand;
        /// <summary>
        /// The parameter is the hosting UserControl. LoadedUserControl uses it only to find the
        /// MainWindow that owns it.
        /// </summary>
        public DelegateCommand<UserControl> LoadedPersonalCommand
        {
            get
            {
                return loadedPersonalCommand;
            }
            set
            {
                if (object.Equals(LoadedPersonalCommand, value)) { return; }
                loadedPersonalCommand = value;
                OnPropertyChanged(nameof(LoadedPersonalCommand));
            }
        }
        /// <summary>
        /// 确认更改基本信息命令
        /// </summary>
        private DelegateCommand<Popup> sureBaseCommand;
        /// <summary>
        /// The parameter is the popup being confirmed. SureBase switches on its Name, so each
        /// popup's x:Name in the view chooses which branch runs.
        /// </summary>
        public DelegateCommand<Popup> SureBaseCommand
        {
            get
            {
                return sureBaseCommand;
            }
            set
            {
                if (object.Equals(SureBaseCommand, value)) { return; }
                sureBaseCommand = value;
                OnPropertyChanged(nameof(SureBaseCommand));
            }
        }
        /// <summary>
        /// 关闭弹窗
        /// </summary>
        private DelegateCommand<Popup> closePopupCommand;
        public DelegateCommand<Popup> ClosePopupCommand
        {
            get
            {
                return closePopupCommand;
            }
            set
            {
                if (object.Equals(ClosePopupCommand, value)) { return; }
                closePopupCommand = value;
                OnPropertyChanged(nameof(ClosePopupCommand));
            }
        }
        /// <summary>
        /// 打开弹窗命令
        /// </summary>
        private DelegateCommand<Popup> openedPopupCommand;
        public DelegateCommand<Popup> OpenedPopupCommand
        {
            get
            {
                return openedPopupCommand;
            }
            set
            {
                if (object.Equals(OpenedPopupCommand, value)) { return; }
                openedPopupCommand = value;
                OnPropertyChanged(nameof(OpenedPopupCommand));
            }
        }
        /// <summary>
        /// 选择头像文件
        /// </summary>
        private DelegateCommand<RadioButton> selectedProtofileCommand;
        /// <summary>
        /// The RadioButton parameter is not read by SelectedProtofile. The command only opens a
        /// file picker and stores the chosen path.
        /// </summary>
        public DelegateCommand<RadioButton> SelectedProtofileCommand
        {
            get
            {
                return selectedProtofileCommand;
            }
            set
            {
                if (object.Equals(SelectedProtofileCommand, value)) { return; }
                selectedProtofileCommand = value;
                OnPropertyChanged(nameof(SelectedProtofileCommand));
            }
        }
        /// <summary>
        /// 账号设置 修改密码 更换手机号命令
        /// </summary>
        private DelegateCommand<ToggleButton> accountSafeCommand;
        /// <summary>
        /// The ToggleButton's Name, "safe1" or "safe2", picks the password flow or the phone flow
        /// in AccountSafe.
        /// </summary>
        public DelegateCommand<ToggleButton> AccountSafeCommand
        {
            get
            {
                return accountSafeCommand;
            }
            set
            {
                if (object.Equals(AccountSafeCommand, value)) { return; }
                accountSafeCommand = value;
                OnPropertyChanged(nameof(AccountSafeCommand));
            }
        }
        /// <summary>
        /// 账号设置退回第一步
        /// </summary>
        private DelegateCommand<Popup> lastStepCommand;
        public DelegateCommand<Popup> LastStepCommand
        {
            get
            {
                return lastStepCommand;
            }
            set
            {
                if (object.Equals(LastStepCommand, value)) return;
                lastStepCommand = value;
                OnPropertyChanged(nameof(LastStepCommand));
            }
        }
        /// <summary>
        /// 修改密码验证时发送验证码命令
        /// </summary>
        private DelegateCommand<ToggleButton> sendCaptchaCommand;
        public DelegateCommand<ToggleButton> SendCaptchaCommand
        {
            get
            {
                return sendCaptchaCommand;
            }
            set
            {
                if (object.Equals(SendCaptchaCommand, value)) return;
                sendCaptchaCommand = value;
                OnPropertyChanged(nameof(SendCaptchaCommand));
            }
        }
        /// <summary>
        /// 更换手机号发送验证码命令
        /// </summary>
        private DelegateCommand<ToggleButton> sendCaptchaByNewPhoneCommand;
        public DelegateCommand<ToggleButton> SendCaptchaByNewPhoneCommand
        {
            get
            {
                return sendCaptchaByNewPhoneCommand;
            }
            set
            {
                if (object.Equals(SendCaptchaByNewPhoneCommand, value)) return;
                sendCaptchaByNewPhoneCommand = value;
                OnPropertyChanged(nameof(SendCaptchaByNewPhoneCommand));
            }
        }
        /// <summary>
        /// 滑动验证初始化监听命令
        /// </summary>
        private DelegateCommand<ChromiumWebBrowser> slidingLoadedCommand;
        /// <summary>
        /// Declared for the slider view, but InitCommand gives it no value, so it stays null unless
        /// something assigns it.
        /// </summary>
        public DelegateCommand<ChromiumWebBrowser> SlidingLoadedCommand
        {
            get
            {
                return slidingLoadedCommand;
            }
            set
            {
                if (object.Equals(SlidingLoadedCommand, value)) return;
                slidingLoadedCommand = value;
                OnPropertyChanged(nameof(SlidingLoadedCommand));
            }
        }
        /// <summary>
        /// 清除缓存
        /// </summary>
        private DelegateCommand clearCacheCommand;
        public DelegateCommand ClearCacheCommand
        {
            get
            {
                return clearCacheCommand;
            }
            set
            {
                if (object.Equals(clearCacheCommand, value)) return;
                clearCacheCommand = value;
                OnPropertyChanged(nameof(ClearCacheCommand));
            }
        }
        /// <summary>
        /// 打开文件夹
        /// </summary>
        private DelegateCommand openDirectoryCommand;
        public DelegateCommand OpenDirectoryCommand
        {
            get
            {
                return openDirectoryCommand;
            }
            set
            {
                if (object.Equals(openDirectoryCommand, value)) return;
                openDirectoryCommand = value;
                OnPropertyChanged(nameof(OpenDirectoryCommand));
            }
        }
        /// <summary>
        /// 修改文件夹
        /// </summary>
        private DelegateCommand modifyDirectoryCommand;
        public DelegateCommand ModifyDirectoryCommand
        {
            get
            {
                return modifyDirectoryCommand;
            }
            set
            {
                if (object.Equals(modifyDirectoryCommand, value)) return;
                modifyDirectoryCommand = value;
                OnPropertyChanged(nameof(ModifyDirectoryCommand));
            }
        }
        /// <summary>
        /// 检查更新
        /// </summary>
        private DelegateCommand checkUpdateCommand;
        public DelegateCommand CheckUpdateCommand
        {
            get
            {
                return checkUpdateCommand;
            }
            set
            {
                if (object.Equals(checkUpdateCommand, value)) return;
                checkUpdateCommand = value;
                OnPropertyChanged(nameof(CheckUpdateCommand));
            }
        }
        /// <summary>
        /// 更新命令
        /// </summary>
        private DelegateCommand updateCommand;
        public DelegateCommand UpdateCommand
        {
            get
            {
                return updateCommand;
            }
            set
            {
                if (object.Equals(updateCommand, value)) return;
                updateCommand = value;
                OnPropertyChanged(nameof(UpdateCommand));
            }
        }
        /// <summary>
        /// 命令:点击超链接
        /// </summary>
        private DelegateCommand<string> userProtocolHyperlinkCommand;
        public DelegateCommand<string> UserProtocolHyperlinkCommand
        {
            get
            {
                return userProtocolHyperlinkCommand;
            }
            set
            {
                if (object.Equals(UserProtocolHyperlinkCommand, value)) return;
                userProtocolHyperlinkCommand = value;
                OnPropertyChanged(nameof(UserProtocolHyperlinkCommand));
            }
        }
        #endregion

        #region Statement
        /// <summary>
        /// 所有年级
        /// </summary>
        private ObservableCollection<GradeSelected> allGrade;
        /// <summary>
        /// Null until GetSubjects finishes successfully. OpenedPopup checks for null or empty
        /// before querying selections, and SureBase walks it to build the tag list.
        /// </summary>
        public ObservableCollection<GradeSelected> AllGrade
        {
            get
            {
                return allGrade;
            }
            private set
            {
                if (object.Equals(AllGrade, value)) { return; }
                allGrade = value;
                OnPropertyChanged(nameof(AllGrade));
            }
        }
        /// <summary>
        /// 头像文件路径
        /// </summary>
        private string localProtofile;
        /// <summary>
        /// Holds the path being edited in the avatar popup. OpenedPopup seeds it from
        /// ShowLocalProtofile, and SelectedProtofile replaces it with the picked file.
        /// </summary>
        public string LocalProtofile
        {
            get
            {
                return localProtofile;
            }
            set
            {
                if (string.Equals(localProtofile, value, StringComparison.Ordinal)) { return; }
                localProtofile = value;
                OnPropertyChanged(nameof(LocalProtofile));
            }
        }
        /// <summary>
        /// 展示头像文件路径
        /// </summary>
        private string showLocalProtofile;
        /// <summary>
        /// Holds the address returned by AvatarManager.UploadAsync after a successful upload.
        /// OpenedPopup also copies it back into LocalProtofile when the avatar popup reopens.
        /// </summary>
        public string ShowLocalProtofile
        {
            get
            {
                return showLocalProtofile;
            }
            set
            {
                if (string.Equals(showLocalProtofile, value, StringComparison.Ordinal)) { return; }
                showLocalProtofile = value;
                OnPropertyChanged(nameof(ShowLocalProtofile));
            }
        }
        /// <summary>
        /// 是否退出当前用户
        /// </summary>
        private bool isExit;
        /// <summary>
        /// ExitCurrentUser sets this to true only when no open window implements IPreventable.
        /// Otherwise it stays false and the reason is shown as a toast.
        /// </summary>
        public bool IsExit
        {
            get
            {
                return isExit;
            }
            set
            {
                if (isExit == value) { return; }
                isExit = value;
                OnPropertyChanged(nameof(IsExit));
            }
        }
        /// <summary>
        /// 修改绑定昵称
        /// </summary>
        private string nickName;
        /// <summary>
        /// Editable copy used by the nickname popup. It is validated and posted in SureBase, and
        /// copied to ShowNickName only after the server accepts it.
        /// </summary>
        public string NickName
        {
            get
            {
                return nickName;
            }
            set
            {
                if (string.Equals(nickName, value, StringComparison.Ordinal)) { return; }
                nickName = value;
                OnPropertyChanged(nameof(NickName));
            }
        }
        /// <summary>
        /// 展示绑定昵称
        /// </summary>
        private string showNickName;
        public string ShowNickName
        {
            get
            {
                return showNickName;
            }
            set
            {
                if (string.Equals(showNickName, value, StringComparison.Ordinal)) { return; }
                showNickName = value;
                OnPropertyChanged(nameof(ShowNickName));
            }
        }
        /// <summary>
        /// 选择的性别
        /// </summary>
        private string gender;
        /// <summary>
        /// Holds the server token "MALE" or "FEMALE" chosen from the two check flags. ShowGender
        /// holds the displayed Chinese label.
        /// </summary>
        public string Gender
        {
            get
            {
                return gender;
            }
            set
            {
                if (string.Equals(gender, value, StringComparison.Ordinal)) { return; }
                gender = value;
                OnPropertyChanged(nameof(Gender));
            }
        }
        /// <summary>
        /// 是否选中女性
        /// </summary>
        private bool isFemaleChecked;
        /// <summary>
        /// SureBase checks IsMaleChecked first, so when both flags are true the gender sent is
        /// "MALE".
        /// </summary>
        public bool IsFemaleChecked
        {
            get
            {
                return isFemaleChecked;
            }
            set
            {
                if (isFemaleChecked == value) { return; }
                isFemaleChecked = value;
                OnPropertyChanged(nameof(IsFemaleChecked));
            }
        }
        /// <summary>
        /// 是否选中男性
        /// </summary>
        private bool isMaleChecked;
        /// <summary>
        /// OpenedPopup sets this flag from ShowGender but never clears it, so a flag set on an
        /// earlier opening can stay set.
        /// </summary>
        public bool IsMaleChecked
        {
            get
            {
                return isMaleChecked;
            }
            set
            {
                if (isMaleChecked == value) { return; }
                isMaleChecked = value;
                OnPropertyChanged(nameof(IsMaleChecked));
            }
        }
        /// <summary>
        /// 绑定性别
        /// </summary>
        private string showGender;
        public string ShowGender
        {
            get
            {
                return showGender;
            }
            set
            {
                if (string.Equals(showGender, value, StringComparison.Ordinal)) { return; }
                showGender = value;
                OnPropertyChanged(nameof(ShowGender));
            }
        }
        /// <summary>
        /// 真实姓名
        /// </summary>
        private string reallyName;
        /// <summary>
        /// Editable real name for its popup. It must not be blank or whitespace before it is
        /// posted.
        /// </summary>
        public string ReallyName
        {
            get
            {
                return reallyName;
            }
            set
            {
                if (string.Equals(reallyName, value, StringComparison.Ordinal)) { return; }
                reallyName = value;
                OnPropertyChanged(nameof(ReallyName));
            }
        }
        /// <summary>
        /// 真实姓名
        /// </summary>
        private string showReallyName;
        public string ShowReallyName
        {
            get
            {
                return showReallyName;
            }
            set
            {
                if (string.Equals(showReallyName, value, StringComparison.Ordinal)) { return; }
                showReallyName = value;
                OnPropertyChanged(nameof(ShowReallyName));
            }
        }
        /// <summary>
        /// 绑定地址
        /// </summary>
        private string showArea;
        /// <summary>
        /// Built on success of the area popup from the province name plus the value
        /// MainWindow.CheckAreaName returns for the city and county names.
        /// </summary>
        public string ShowArea
        {
            get
            {
                return showArea;
            }
            set
            {
                if (string.Equals(showArea, value, StringComparison.Ordinal)) { return; }
                showArea = value;
                OnPropertyChanged(nameof(ShowArea));
            }
        }
        /// <summary>
        /// 旧密码
        /// </summary>
        private string oldPassword;
        /// <summary>
        /// Old password typed in the pop2 step. AccountSafe clears it each time a flow starts.
        /// </summary>
        public string OldPassword
        {
            get
            {
                return oldPassword;
            }
            set
            {
                if (string.Equals(oldPassword, value, StringComparison.Ordinal)) { return; }
                oldPassword = value;
                OnPropertyChanged(nameof(OldPassword));
            }
        }
        /// <summary>
        /// 新密码1
        /// </summary>
        private string newPassword1;
        /// <summary>
        /// New password and its confirmation for the change-password popup. They must match under
        /// current-culture comparison before anything is posted.
        /// </summary>
        public string NewPassword1
        {
            get
            {
                return newPassword1;
            }
            set
            {
                if (string.Equals(newPassword1, value, StringComparison.Ordinal)) { return; }
                newPassword1 = value;
                OnPropertyChanged(nameof(NewPassword1));
            }
        }
        /// <summary>
        /// 新密码2
        /// </summary>
        private string newPassword2;
        public string NewPassword2
        {
            get
            {
                return newPassword2;
            }
            set
            {
                if (string.Equals(newPassword2, value, StringComparison.Ordinal)) { return; }
                newPassword2 = value;
                OnPropertyChanged(nameof(NewPassword2));
            }
        }
        /// <summary>
        /// A fixed mask for display. No code here ever assigns it the real password.
        /// </summary>
        private string showPassword = "********";
        /// <summary>
        /// 展示密码
        /// </summary>
        public string ShowPassword
        {
            get
            {
                return showPassword;
            }
            set
            {
                if (string.Equals(showPassword, value, StringComparison.Ordinal)) { return; }
                showPassword = value;
                OnPropertyChanged(nameof(ShowPassword));
            }
        }
        /// <summary>
        /// 密码错误信息
        /// </summary>
        private string passwordWrongInfo;
        /// <summary>
        /// Holds the last password validation message. Every place that sets it also shows the same
        /// text in the snackbar.
        /// </summary>
        public string PasswordWrongInfo
        {
            get
            {
                return passwordWrongInfo;
            }
            set
            {
                if (string.Equals(passwordWrongInfo, value, StringComparison.Ordinal)) { return; }
                passwordWrongInfo = value;
                OnPropertyChanged(nameof(PasswordWrongInfo));
            }
        }
        /// <summary>
        /// 验证码
        /// </summary>
        private string verificationCode;
        /// <summary>
        /// SMS code typed in the pop3 step. It is checked against ReallyPhoneNumber under the
        /// current captchaScene.
        /// </summary>
        public string VerificationCode
        {
            get
            {
                return verificationCode;
            }
            set
            {
                if (string.Equals(verificationCode, value, StringComparison.Ordinal)) { return; }
                verificationCode = value;
                OnPropertyChanged(nameof(VerificationCode));
            }
        }
        /// <summary>
        /// 修改密码发送验证码
        /// </summary>
        private string code1;
        public string Code1
        {
            get
            {
                return code1;
            }
            set
            {
                if (string.Equals(code1, value, StringComparison.Ordinal)) { return; }
                code1 = value;
                OnPropertyChanged(nameof(Code1));
            }
        }
        /// <summary>
        /// 更换手机号码验证码
        /// </summary>
        private string code2;
        /// <summary>
        /// SMS code sent to NewPhoneNumber. BindingPhonePopup posts it together with the new
        /// number.
        /// </summary>
        public string Code2
        {
            get
            {
                return code2;
            }
            set
            {
                if (string.Equals(code2, value, StringComparison.Ordinal)) { return; }
                code2 = value;
                OnPropertyChanged(nameof(Code2));
            }
        }
        /// <summary>
        /// 更换的新手机
        /// </summary>
        private string newPhoneNumber;
        /// <summary>
        /// Target number in the change-phone flow. CheckPhoneNumber validates it before a slider is
        /// shown and again before the change is posted.
        /// </summary>
        public string NewPhoneNumber
        {
            get
            {
                return newPhoneNumber;
            }
            set
            {
                if (string.Equals(newPhoneNumber, value, StringComparison.Ordinal)) { return; }
                newPhoneNumber = value;
                OnPropertyChanged(nameof(NewPhoneNumber));
            }
        }
        /// <summary>
        /// 绑定的新手机
        /// </summary>
        private string showNewPhoneNumber;
        /// <summary>
        /// Masked form of the new number, written after a successful change. For example,
        /// 13900001111 becomes 139****1111.
        /// </summary>
        public string ShowNewPhoneNumber
        {
            get
            {
                return showNewPhoneNumber;
            }
            set
            {
                if (string.Equals(showNewPhoneNumber, value, StringComparison.Ordinal)) { return; }
                showNewPhoneNumber = value;
                OnPropertyChanged(nameof(ShowNewPhoneNumber));
            }
        }
        /// <summary>
        /// 真实手机
        /// </summary>
        private string reallyPhoneNumber;
        /// <summary>
        /// Number the account is bound to now. SendCaptcha, closeWindow's pop3 branch and the pop3
        /// CheckCaptcha call all use it, and it is replaced by NewPhoneNumber after a successful
        /// change.
        /// </summary>
        public string ReallyPhoneNumber
        {
            get
            {
                return reallyPhoneNumber;
            }
            set
            {
                if (string.Equals(reallyPhoneNumber, value, StringComparison.Ordinal)) { return; }
                reallyPhoneNumber = value;
                OnPropertyChanged(nameof(ReallyPhoneNumber));
            }
        }
        /// <summary>
        /// 绑定的教授科目
        /// </summary>
        private string showTeachingSubjects;
        public string ShowTeachingSubjects
        {
            get
            {
                return showTeachingSubjects;
            }
            set
            {
                if (string.Equals(showTeachingSubjects, value, StringComparison.Ordinal)) { return; }
                showTeachingSubjects = value;
                OnPropertyChanged(nameof(ShowTeachingSubjects));
            }
        }
        /// <summary>
        /// 绑定机构账号
        /// </summary>
        private string showTeacherInformation;
        public string ShowTeacherInformation
        {
            get
            {
                return showTeacherInformation;
            }
            set
            {
                if (string.Equals(showTeacherInformation, value, StringComparison.Ordinal)) { return; }
                showTeacherInformation = value;
                OnPropertyChanged(nameof(ShowTeacherInformation));
            }
        }
        /// <summary>
        /// 滑动验证码的title
        /// </summary>
        private string title;
        /// <summary>
        /// Set by AccountSafe to the title of the chosen flow.
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal)) { return; }
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        /// <summary>
        /// 是否开始修改密码
        /// </summary>
        private bool startModify;
        /// <summary>
        /// Set to true by AccountSafe and by LastStep. No code here resets it to false.
        /// </summary>
        public bool StartModify
        {
            get
            {
                return startModify;
            }
            set
            {
                if (startModify == value) { return; }
                startModify = value;
                OnPropertyChanged(nameof(StartModify));
            }
        }
        /// <summary>
        /// 密码修改
        /// </summary>
        private bool passwordModify;
        /// <summary>
        /// Set to true by ModifyPhoneOrPassword when the scene is CHANGE_PASSWORD, once the old
        /// password or SMS check has passed.
        /// </summary>
        public bool PasswordModify
        {
            get
            {
                return passwordModify;
            }
            set
            {
                if (passwordModify == value) { return; }
                passwordModify = value;
                OnPropertyChanged(nameof(PasswordModify));
            }
        }
        /// <summary>
        /// 手机更换
        /// </summary>
        private bool phoneModify;
        /// <summary>
        /// Set to true once verification passes in the phone flow. closeWindow also uses it to send
        /// the code to NewPhoneNumber with the BIND_CELLPHONE scene.
        /// </summary>
        public bool PhoneModify
        {
            get
            {
                return phoneModify;
            }
            set
            {
                if (phoneModify == value) { return; }
                phoneModify = value;
                OnPropertyChanged(nameof(PhoneModify));
            }
        }
        /// <summary>
        /// 验证码
        /// </summary>
        private string verifyCode;
        public string VerifyCode
        {
            get
            {
                return verifyCode;
            }
            set
            {
                if (string.Equals(verifyCode, value, StringComparison.Ordinal)) { return; }
                verifyCode = value;
                OnPropertyChanged(nameof(VerifyCode));
            }
        }
        /// <summary>
        /// 密码检查被选中
        /// </summary>
        private bool? isPwdChecked = true;
        /// <summary>
        /// Chooses how the first step verifies identity. True, the default, leads pop1 to open pop2
        /// (old password); false leads it to open pop3 (SMS code).
        /// </summary>
        public bool? IsPwdChecked
        {
            get
            {
                return isPwdChecked;
            }
            set
            {
                if (Equals(IsPwdChecked, value)) return;
                isPwdChecked = value;
                OnPropertyChanged(nameof(IsPwdChecked));
            }
        }
        /// <summary>
        /// 手机检查被选中
        /// </summary>
        private bool? isPhoneChecked;
        public bool? IsPhoneChecked
        {
            get
            {
                return isPhoneChecked;
            }
            set
            {
                if (Equals(IsPhoneChecked, value)) return;
                isPhoneChecked = value;
                OnPropertyChanged(nameof(IsPhoneChecked));
            }
        }
        /// <summary>
        /// 开启pop2
        /// </summary>
        private bool isPop2Open;
        /// <summary>
        /// Opened by pop1 when IsPwdChecked is true, for the old-password check.
        /// </summary>
        public bool IsPop2Open
        {
            get
            {
                return isPop2Open;
            }
            set
            {
                if (isPop2Open == value) return;
                isPop2Open = value;
                OnPropertyChanged(nameof(IsPop2Open));
            }
        }
        /// <summary>
        /// 开启pop3
        /// </summary>
        private bool isPop3Open;
        /// <summary>
        /// Opened by pop1 when IsPwdChecked is false. closeWindow reads it to decide that the code
        /// goes to ReallyPhoneNumber under captchaScene.
        /// </summary>
        public bool IsPop3Open
        {
            get
            {
                return isPop3Open;
            }
            set
            {
                if (isPop3Open == value) return;
                isPop3Open = value;
                OnPropertyChanged(nameof(IsPop3Open));
            }
        }
        /// <summary>
        /// 缓存大小
        /// </summary>
        private long showCache;
        /// <summary>
        /// The size CefSharpLoader.GetCacheSize reports. It is read on load and again right after
        /// ClearCache.
        /// </summary>
        public long ShowCache
        {
            get
            {
                return showCache;
            }
            set
            {
                if (showCache == value) return;
                showCache = value;
                OnPropertyChanged(nameof(ShowCache));
            }
        }
        /// <summary>
        /// 拥有新版本
        /// </summary>
        private bool hasNewVersion;
        public bool HasNewVersion
        {
            get
            {
                return hasNewVersion;
            }
            set
            {
                if (hasNewVersion == value) return;
                hasNewVersion = value;
                OnPropertyChanged(nameof(HasNewVersion));
            }
        }
        /// <summary>
        /// 更新内容
        /// </summary>
        private string updateContent = "检查更新";
        /// <summary>
        /// Button text for the update check. CheckUpdate changes it on an empty or non-latest
        /// result and on network failure, and leaves it alone when an update is found.
        /// </summary>
        public string UpdateContent
        {
            get
            {
                return updateContent;
            }
            set
            {
                if (string.Equals(updateContent, value, StringComparison.Ordinal)) { return; }
                updateContent = value;
                OnPropertyChanged(nameof(UpdateContent));
            }
        }
        /// <summary>
        /// 当前版本号
        /// </summary>
        private string showVersion;
        public string ShowVersion
        {
            get
            {
                return showVersion;
            }
            set
            {
                if (string.Equals(showVersion, value, StringComparison.Ordinal)) { return; }
                showVersion = value;
                OnPropertyChanged(nameof(ShowVersion));
            }
        }
        /// <summary>
        /// Starts as the locally reported version from UpdateManager.GetVersion. LoadedUserControl
        /// copies it to ShowVersion, and CheckUpdate replaces it with the server version when
        /// HasNewVersion becomes true.
        /// </summary>
        private string newVersion = UpdateManager.GetVersion();
        /// <summary>
        /// 最新版本号
        /// </summary>
        public string NewVersion
        {
            get
            {
                return newVersion;
            }
            set
            {
                if (string.Equals(newVersion, value, StringComparison.Ordinal)) { return; }
                newVersion = value;
                OnPropertyChanged(nameof(NewVersion));
            }
        }
        /// <summary>
        /// Remaining countdown for the first SMS button. GetCodeTimeValue decrements it on each
        /// tick and sets it back to 60 when it runs out or when pop1 is confirmed.
        /// </summary>
        private int timerCodeValue1 = 60;
        public int TimerCodeValue1
        {
            get
            {
                return timerCodeValue1;
            }
            set
            {
                if (timerCodeValue1 == value) { return; }
                timerCodeValue1 = value;
                OnPropertyChanged(nameof(TimerCodeValue1));
            }
        }
        private int timerCodeValue2 = 60;
        public int TimerCodeValue2
        {
            get
            {
                return timerCodeValue2;
            }
            set
            {
                if (timerCodeValue2 == value) { return; }
                timerCodeValue2 = value;
                OnPropertyChanged(nameof(TimerCodeValue2));
            }
        }
        /// <summary>
        /// Label of the first code button. It shows the remaining count while timerCode1 runs and
        /// returns to the plain text otherwise.
        /// </summary>
        private string description1 = "获取验证码";
        public string Description1
        {
            get
            {
                return description1;
            }
            set
            {
                if (string.Equals(description1, value, StringComparison.Ordinal)) { return; }
                description1 = value;
                OnPropertyChanged(nameof(Description1));
            }
        }
        private string description2 = "获取验证码";
        public string Description2
        {
            get
            {
                return description2;
            }
            set
            {
                if (string.Equals(description2, value, StringComparison.Ordinal)) { return; }
                description2 = value;
                OnPropertyChanged(nameof(Description2));
            }
        }
        /// <summary>
        /// 图片地址
        /// </summary>
        private string webAddress;
        /// <summary>
        /// Slider page address built by ShowSlidingView. It is also passed to the slider window's
        /// InitData.
        /// </summary>
        public string WebAddress
        {
            get
            {
                return webAddress;
            }
            set
            {
                if (string.Equals(webAddress, value, StringComparison.Ordinal)) { return; }
                webAddress = value;
                OnPropertyChanged(nameof(WebAddress));
            }
        }
        /// <summary>
        /// 头像按钮可用
        /// </summary>
        private bool isProtraitBtnEnabled = true;
        /// <summary>
        /// Turned off while an avatar upload is in flight. The finally block in SureBase turns it
        /// back on, even when the upload throws.
        /// </summary>
        public bool IsProtraitBtnEnabled
        {
            get
            {
                return isProtraitBtnEnabled;
            }
            set
            {
                if (isProtraitBtnEnabled == value) { return; }
                isProtraitBtnEnabled = value;
                OnPropertyChanged(nameof(IsProtraitBtnEnabled));
            }
        }
        /// <summary>
        /// 昵称按钮可用
        /// </summary>
        private bool isNickNameBtnEnabled = true;
        /// <summary>
        /// Disabled during the nickname request and re-enabled after the response, whether it
        /// succeeded or not.
        /// </summary>
        public bool IsNickNameBtnEnabled
        {
            get
            {
                return isNickNameBtnEnabled;
            }
            set
            {
                if (isNickNameBtnEnabled == value) { return; }
                isNickNameBtnEnabled = value;
                OnPropertyChanged(nameof(IsNickNameBtnEnabled));
            }
        }
        /// <summary>
        /// 性别按钮可用
        /// </summary>
        private bool isGenderBtnEnabled = true;
        public bool IsGenderBtnEnabled
        {
            get
            {
                return isGenderBtnEnabled;
            }
            set
            {
                if (isGenderBtnEnabled == value) { return; }
                isGenderBtnEnabled = value;
                OnPropertyChanged(nameof(IsGenderBtnEnabled));
            }
        }
        /// <summary>
        /// 真实姓名按钮可用
        /// </summary>
        private bool isNameEnabled = true;
        public bool IsNameEnabled
        {
            get
            {
                return isNameEnabled;
            }
            set
            {
                if (isNameEnabled == value) { return; }
                isNameEnabled = value;
                OnPropertyChanged(nameof(IsNameEnabled));
            }
        }
        /// <summary>
        /// 认证按钮可用
        /// </summary>
        private bool isBreifBtnEnabled = true;
        public bool IsBreifBtnEnabled
        {
            get
            {
                return isBreifBtnEnabled;
            }
            set
            {
                if (isBreifBtnEnabled == value) { return; }
                isBreifBtnEnabled = value;
                OnPropertyChanged(nameof(IsBreifBtnEnabled));
            }
        }
        /// <summary>
        /// 个人中心对象
        /// </summary>
        private static PersonalCenterViewModel _personalCenterViewModel;
        /// <summary>
        /// 获取个人中心对象
        /// </summary>
        /// <returns></returns>
        public static PersonalCenterViewModel GetViewModel()
        {
            // Returns whichever instance was constructed last, because the constructor overwrites
            // the static field. It returns null if none has been built.
            return _personalCenterViewModel;
        }
        /// <summary>
        /// 滑动验证控件
        /// </summary>
        private SlidingWebBrowser slidingWebBrowser;
        /// <summary>
        /// Snackbarfuzi
        /// </summary>
        private static Snackbar SnackbarFuzi;
        /// <summary>
        /// 验证码场景
        /// </summary>
        private CaptchaType captchaScene;
        /// <summary>
        /// Filter名字
        /// </summary>
        private string filterName;
        /// <summary>
        /// Both timers come from TimeClockFunction.DispatcherTimeFunc in the constructor. They are
        /// started only in closeWindow, after the server accepts a send-code request.
        /// </summary>
        private DispatcherTimer timerCode1;
        private DispatcherTimer timerCode2;
        /// <summary>
        /// 选择绑定的省
        /// </summary>
        private int selectedProvinceIndex = -1;
        /// <summary>
        /// Index into Provinces. -1 means nothing selected, and the handlers and SureBase check for
        /// that before indexing.
        /// </summary>
        public int SelectedProvinceIndex
        {
            get
            {
                return selectedProvinceIndex;
            }
            set
            {
                if (selectedProvinceIndex == value) { return; }
                selectedProvinceIndex = value;
                OnPropertyChanged(nameof(SelectedProvinceIndex));
            }
        }
        /// <summary>
        /// 选择绑定的城市
        /// </summary>
        private int selectedLevelCityIndex = -1;
        public int SelectedLevelCityIndex
        {
            get
            {
                return selectedLevelCityIndex;
            }
            set
            {
                if (selectedLevelCityIndex == value) { return; }
                selectedLevelCityIndex = value;
                OnPropertyChanged(nameof(SelectedLevelCityIndex));
            }
        }
        /// <summary>
        /// 选择绑定的地方
        /// </summary>
        private int selectedCountryCityIndex = -1;
        public int SelectedCountryCityIndex
        {
            get
            {
                return selectedCountryCityIndex;
            }
            set
            {
                if (selectedCountryCityIndex == value) { return; }
                selectedCountryCityIndex = value;
                OnPropertyChanged(nameof(SelectedCountryCityIndex));
            }
        }
        /// <summary>
        /// 当前省的编码
        /// </summary>
        private string selectedProvinceId;
        /// <summary>
        /// Province id paired with the selected index, set by ProvinceSelectionChanged. SureBase
        /// refuses to post an area while this is null or empty.
        /// </summary>
        public string SelectedProvinceId
        {
            get
            {
                return selectedProvinceId;
            }
            set
            {
                if (string.Equals(selectedProvinceId, value, StringComparison.Ordinal)) { return; }
                selectedProvinceId = value;
                OnPropertyChanged(nameof(SelectedProvinceId));
            }
        }
        /// <summary>
        /// 当前城市的编码
        /// </summary>
        private string selectedLevelCityId;
        public string SelectedLevelCityId
        {
            get
            {
                return selectedLevelCityId;
            }
            set
            {
                if (string.Equals(selectedLevelCityId, value, StringComparison.Ordinal)) { return; }
                selectedLevelCityId = value;
                OnPropertyChanged(nameof(SelectedLevelCityId));
            }
        }
        /// <summary>
        /// 当前内容的编码
        /// </summary>
        private string selectedCountryCityId;
        public string SelectedCountryCityId
        {
            get
            {
                return selectedCountryCityId;
            }
            set
            {
                if (string.Equals(selectedCountryCityId, value, StringComparison.Ordinal)) { return; }
                selectedCountryCityId = value;
                OnPropertyChanged(nameof(SelectedCountryCityId));
            }
        }
        /// <summary>
        /// 绑定的省集合
        /// </summary>
        private ObservableCollection<string> provinces;
        /// <summary>
        /// Province names and provincesId are parallel lists filled together in GetArea, so
        /// Provinces[i] and provincesId[i] describe the same area. The city and county pairs work
        /// the same way.
        /// </summary>
        public ObservableCollection<string> Provinces
        {
            get
            {
                return provinces;
            }
            private set
            {
                if (object.Equals(Provinces, value)) { return; }
                provinces = value;
                OnPropertyChanged(nameof(Provinces));
            }
        }
        /// <summary>
        /// 绑定的市集合
        /// </summary>
        private ObservableCollection<string> levelCities;
        public ObservableCollection<string> LevelCities
        {
            get
            {
                return levelCities;
            }
            private set
            {
                if (object.Equals(LevelCities, value)) { return; }
                levelCities = value;
                OnPropertyChanged(nameof(LevelCities));
            }
        }
        /// <summary>
        /// 绑定的县集合
        /// </summary>
        private ObservableCollection<string> countryCities;
        public ObservableCollection<string> CountryCities
        {
            get { return countryCities; }
            private set
            {
                if (Equals(CountryCities, value)) return;
                countryCities = value;
                OnPropertyChanged(nameof(CountryCities));
            }
        }
        /// <summary>
        /// 绑定的省编码集合
        /// </summary>
        private ObservableCollection<string> provinceIds;
        /// <summary>
        /// Ids of the provinces. ProvinceSelectionChanged reads this list at SelectedProvinceIndex
        /// to request that province's cities.
        /// </summary>
        public ObservableCollection<string> provincesId
        {
            get { return provinceIds; }
            private set
            {
                if (Equals(provincesId, value)) return;
                provinceIds = value;
                OnPropertyChanged(nameof(provincesId));
            }
        }
        /// <summary>
        /// 绑定的市编码集合
        /// </summary>
        private ObservableCollection<string> levelCityIds;
        public ObservableCollection<string> levelCitiesId
        {
            get { return levelCityIds; }
            private set
            {
                if (Equals(levelCitiesId, value)) return;
                levelCityIds = value;
                OnPropertyChanged(nameof(levelCitiesId));
            }
        }
        /// <summary>
        /// 绑定的县编码集合
        /// </summary>
        private ObservableCollection<string> countryCityIds;
        public ObservableCollection<string> countryCitiesId
        {
            get { return countryCityIds; }
            private set
            {
                if (Equals(countryCitiesId, value)) return;
                countryCityIds = value;
                OnPropertyChanged(nameof(countryCitiesId));
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Order matters. The static instance is recorded first. InitSchools runs before GetArea so
        /// the six area collections exist while the province request is pending. GetSubjects and
        /// GetArea are async void and are not awaited, so the constructor returns before their data
        /// arrives.
        /// </summary>
        public PersonalCenterViewModel()
        {
            _personalCenterViewModel = this;
            InitCommand();
            GetSubjects();
            InitSchools();
            GetArea();
            // Both timers share one handler, which tells them apart by reference. The timer
            // variable is passed in as well as captured.
            timerCode1 = TimeClockFunction.DispatcherTimeFunc(timerCode1, 1, () =>
            {
                GetCodeTimeValue(timerCode1);
            });
            timerCode2 = TimeClockFunction.DispatcherTimeFunc(timerCode2, 1, () =>
            {
                GetCodeTimeValue(timerCode2);
            });
        }
        /// <summary>
        /// 计算过去时间
        /// </summary>
        /// <param name="timerCode"></param>
        private void GetCodeTimeValue(DispatcherTimer timerCode)
        {
            // Counts down one button per tick. Worked case: the value starts at 60, so the first
            // tick shows "(60)" and leaves 59. The tick that shows "(1)" leaves 0, and the next
            // tick stops the timer, sets the value back to 60 and restores the plain label, so one
            // run has 61 ticks.
            if (timerCode == timerCode1)
            {
                if (TimerCodeValue1 > 0)
                {
                    // The post-decrement shows the current value and then lowers it, so the label
                    // never shows 0.
                    Description1 = "获取验证码" + string.Format("({0})", TimerCodeValue1--);
                }
                else
                {
                    timerCode.Stop();
                    TimerCodeValue1 = 60;
                    Description1 = "获取验证码";
                }
            }
            else if (timerCode == timerCode2)
            {
                if (TimerCodeValue2 > 0)
                {
                    Description2 = "获取验证码" + string.Format("({0})", TimerCodeValue2--);
                }
                else
                {
                    timerCode.Stop();
                    TimerCodeValue2 = 60;
                    Description2 = "获取验证码";
                }
            }
        }
        /// <summary>
        /// 初始化命令
        /// </summary>
        private void InitCommand()
        {
            // Each command wraps a private handler, except UpdateCommand, which calls
            // UpdateManager.Start directly with no view-model logic in between.
            ReturnBackCommand = new DelegateCommand(ReturnBack);
            ExitCurrentUserCommand = new DelegateCommand(ExitCurrentUser);
            LoadedPersonalCommand = new DelegateCommand<UserControl>(LoadedUserControl);
            SelectedProtofileCommand = new DelegateCommand<RadioButton>(SelectedProtofile);
            SureBaseCommand = new DelegateCommand<Popup>(SureBase);
            AccountSafeCommand = new DelegateCommand<ToggleButton>(AccountSafe);
            LastStepCommand = new DelegateCommand<Popup>(LastStep);
            SendCaptchaCommand = new DelegateCommand<ToggleButton>(SendCaptcha);
            SendCaptchaByNewPhoneCommand = new DelegateCommand<ToggleButton>(SendCaptchaByNewPhone);
            ProvinceSelectionChangedCommand = new DelegateCommand(ProvinceSelectionChanged);
            LevelCitySelectionChangedCommand = new DelegateCommand(LevelCitySelectionChanged);
            CountryCitySelectionChangedCommand = new DelegateCommand(CountryCitySelectionChanged);
            ClearCacheCommand = new DelegateCommand(ClearCache);
            OpenDirectoryCommand = new DelegateCommand(OpenDirectory);
            ModifyDirectoryCommand = new DelegateCommand(ModifyDirectory);
            CheckUpdateCommand = new DelegateCommand(CheckUpdate);
            UpdateCommand = new DelegateCommand(UpdateManager.Start);
            UserProtocolHyperlinkCommand = new DelegateCommand<string>(UserProtocolHyperlink);
            OpenedPopupCommand = new DelegateCommand<Popup>(OpenedPopup);
            ClosePopupCommand = new DelegateCommand<Popup>(ClosePopup);
        }
        /// <summary>
        /// 返回
        /// </summary>
        private void ReturnBack()
        {
            // Depends on SnackbarFuzi being set by LoadedUserControl. Navigating back means
            // selecting the first sidebar entry of the window that hosts the snackbar.
            var mainWindow = (MainWindow)Window.GetWindow(SnackbarFuzi);
            mainWindow.SelectedSidebar = mainWindow.Sidebars.First();
        }
        /// <summary>
        /// 退出当前用户
        /// </summary>
        private void ExitCurrentUser()
        {
            // Any open window implementing IPreventable blocks the exit. Its Reason is shown as a
            // warning toast and IsExit is forced to false.
            var viewis = Application.Current.Windows.OfType<IPreventable>().FirstOrDefault();
            if (viewis != null)
            {
                IsExit = false;
                Toast.Show(viewis.Reason, NoticeType.Warning);
            }
            else
            {
                IsExit = true;
            }
        }
        /// <summary>
        /// 加载个人中心初始化变量
        /// </summary>
        /// <param name="ctl"></param>
        private void LoadedUserControl(UserControl ctl)
        {
            // Makes sure the configured download folder exists before the page shows it or opens
            // it in Explorer.
            if (!Directory.Exists(Settings.Default.Downloads))
            {
                Directory.CreateDirectory(Settings.Default.Downloads);
            }
            ShowCache = CefSharpLoader.GetCacheSize();
            ShowVersion = NewVersion;
            MainWindow mainWindow = Window.GetWindow(ctl) as MainWindow;
            // Stores the MainWindow's element named "Snackbar" in a static field.
            // ShowSnackBarMessage and ReturnBack both depend on it, so they need this handler to
            // have run first.
            SnackbarFuzi = mainWindow.FindName("Snackbar") as Snackbar;
        }
        /// <summary>
        /// 选择头像
        /// </summary>
        /// <param name="obj"></param>
        private void SelectedProtofile(RadioButton obj)
        {
            // Allows a single file with a jpg, jpeg, png or bmp extension. A cancelled dialog
            // leaves LocalProtofile and filterName unchanged.
            var openFile = new OpenFileDialog();
            openFile.Filter = "图片|*.jpg;*.jpeg;*.png;*.bmp;";
            openFile.Multiselect = false;
            var result = openFile.ShowDialog();
            if (result == true)
            {
                LocalProtofile = openFile.FileName; //获得完整路径
                // Takes the extension without its dot: for "photo.png", GetExtension gives ".png"
                // and Remove(0, 1) leaves "png".
                filterName = Path.GetExtension(LocalProtofile).Remove(0, 1);
            }
        }
        /// <summary>
        /// 加载本地图片
        /// </summary>
        /// <param name="path"></param>
        private static void LoadLocalImagePath(string path)
        {
            // Copies the whole file into a byte array and decodes the BitmapImage from a
            // MemoryStream over those bytes, so decoding reads from memory rather than from the
            // file.
            using (BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open)))
            {
                FileInfo fileInfo = new FileInfo(path);
                byte[] bytes = new byte[fileInfo.Length];
                bytes = reader.ReadBytes(Convert.ToInt32(fileInfo.Length));
                reader.Dispose();
                reader.Close();
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = new MemoryStream(bytes);
                bitmapImage.EndInit();
                GC.Collect();
            }
        }
        /// <summary>
        /// 错误返回
        /// </summary>
        /// <param name="wrongInfo"></param>
        private static void ErrorMessageReturn(string wrongInfo)
        {
            // Forwards to ShowSnackBarMessage, so validation and server errors share one display
            // path.
            ShowSnackBarMessage(wrongInfo);
        }
        /// <summary>
        /// 展示SnackBar错误信息
        /// </summary>
        /// <param name="wrongInfo"></param>
        private static void ShowSnackBarMessage(string wrongInfo)
        {
            // Posts to the application dispatcher, so callers may be on any thread, including
            // continuations that resumed off the UI thread. The message stays for two seconds, and
            // the true argument lets identical texts queue again rather than being treated as
            // duplicates.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                SnackbarFuzi.MessageQueue.Enqueue(wrongInfo, null, null, null, false, true, TimeSpan.FromSeconds(2));
            }));
        }
        /// <summary>
        /// 账号设置 修改密码 更换手机号
        /// </summary>
        /// <param name="tog"></param>
        private void AccountSafe(ToggleButton tog)
        {
            // Starts either flow from a clean state: shared fields are cleared for both, and each
            // button name also clears its own fields and sets the captcha scene that later calls
            // send to the server. Any other button name only gets the shared reset.
            StartModify = true;
            OldPassword = string.Empty;
            VerificationCode = string.Empty;
            switch (tog.Name)
            {
                case "safe1":
                    NewPassword1 = string.Empty;
                    NewPassword2 = string.Empty;
                    captchaScene = CaptchaType.CHANGE_PASSWORD;
                    Title = "修改密码";
                    break;
                case "safe2":
                    Code2 = string.Empty;
                    NewPhoneNumber = string.Empty;
                    captchaScene = CaptchaType.CHANGE_CELLPHONE;
                    Title = "更换号码";
                    break;
            }
        }
        /// <summary>
        /// 账号设置 返回
        /// </summary>
        /// <param name="pop"></param>
        private void LastStep(Popup pop)
        {
            // Closes the step popup passed in and keeps StartModify on, so the user goes back to
            // the first step instead of leaving the flow.
            pop.IsOpen = false;
            StartModify = true;
        }
        /// <summary>
        /// 修改密码验证
        /// </summary>
        /// <param name="tog"></param>
        private void SendCaptcha(ToggleButton tog)
        {
            // Validates the currently bound number, then shows the slider. The SMS request itself
            // is sent later by closeWindow once the slider reports success.
            if (!CheckPhoneNumber(ReallyPhoneNumber))
            {
                return;
            }
            ShowSlidingView(SlidingSendType.SEND_SMS, ReallyPhoneNumber);
        }
        /// <summary>
        /// 更换验证码
        /// </summary>
        /// <param name="tog"></param>
        private void SendCaptchaByNewPhone(ToggleButton tog)
        {
            // Same as SendCaptcha but for the number being switched to. closeWindow picks that
            // number when PhoneModify is set.
            if (!CheckPhoneNumber(NewPhoneNumber))
            {
                return;
            }
            ShowSlidingView(SlidingSendType.SEND_SMS, NewPhoneNumber);
        }
        /// <summary>
        /// 检查电话号码
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        private static bool CheckPhoneNumber(string phone)
        {
            // Blank input and pattern mismatches each produce their own snackbar message and
            // return false. The pattern needs a 1, a digit from 3 to 9, then nine digits, so
            // 13912345678 matches and 12912345678 does not.
            if (string.IsNullOrWhiteSpace(phone))
            {
                ErrorMessageReturn("手机号不能为空");
                return false;
            }
            else if (!StringFormatType.ValidationResult(phone, "1[3-9]\\d{9}", 11))
            {
                ErrorMessageReturn("无效的手机号");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 展示滑动验证码
        /// </summary>
        /// <param name="sendType"></param>
        /// <param name="cellphone"></param>
        private void ShowSlidingView(SlidingSendType sendType, string cellphone)
        {
            // The enum in the query string is written by name through interpolation. The base
            // address comes from AppSettings.Teacher, and the phone number is inserted as given,
            // after the CheckPhoneNumber check.
            WebAddress = $"{AppSettings.Teacher}/checkpageH5.html#/?cellphone={cellphone}&captchaVerify={sendType}&type=window";
            slidingWebBrowser = new SlidingWebBrowser();
            var mainWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
            if (mainWindow != null)
            {
                slidingWebBrowser.Owner = mainWindow;
            }
            slidingWebBrowser.Topmost = true;
            slidingWebBrowser.InitData(WebAddress, this);
            // ShowDialog is modal, so this call does not return until the slider window closes. It
            // gets this view model through InitData and is closed in closeWindow.
            slidingWebBrowser.ShowDialog();
        }
        /// <summary>
        /// 验证成功
        /// </summary>
        /// <param name="obj"></param>
        public async void closeWindow(object obj)
        {
            // Handles the slider result. It closes the slider window first, then returns on null
            // input. Otherwise it parses the result as JSON and reads its boolean "flag".
            slidingWebBrowser.Close();
            if (obj == null)
            {
                return;
            }
            // A result of {"flag":true} continues to the send-code request. Any false flag shows a
            // failure message and sends nothing.
            var taskRtn = (JsonConvert.DeserializeObject(obj?.ToString()) as JObject).Value<Boolean>("flag");
            if (taskRtn)
            {
                // The open popup picks the target. During the pop3 step the code goes to the bound
                // number under the current scene and runs countdown 1. Otherwise, once phone
                // verification has passed, it goes to the new number under BIND_CELLPHONE and runs
                // countdown 2. If neither is true, nothing is sent.
                if (IsPop3Open)
                {
                    var rtn = await GatewayFactory.PostAsync<object>(URLs.SSO.SendCaptcha, new
                    {
                        cellphone = ReallyPhoneNumber,
                        captchaScene = captchaScene.ToString()
                    }).ConfigureAwait(true);
                    if (rtn.IsSuccess)
                    {
                        timerCode1.Start();
                    }
                    else
                    {
                        ErrorMessageReturn(rtn.Message);
                    }
                }
                else if (PhoneModify)
                {
                    var rtn = await GatewayFactory.PostAsync<object>(URLs.SSO.SendCaptcha, new
                    {
                        cellphone = NewPhoneNumber,
                        captchaScene = CaptchaType.BIND_CELLPHONE.ToString()
                    }).ConfigureAwait(true); ;
                    if (rtn.IsSuccess)
                    {
                        timerCode2.Start();
                    }
                    else
                    {
                        ErrorMessageReturn(rtn.Message);
                    }
                }
            }
            else
            {
                ErrorMessageReturn("获取失败");
            }
        }
        /// <summary>
        /// 密码更改了返回重登录
        /// </summary>
        private static void ReLogin()
        {
            // Turns off auto-login and saves only that setting before restarting, so the restarted
            // process shows the login screen instead of signing back in.
            Settings.Default.IsAutoLogin = false;
            Settings.Default.Save(nameof(Settings.Default.IsAutoLogin));
            TrayIt.Hide();
            SingletonManager.Restart();
        }
        /// <summary>
        /// 确认更改基本信息
        /// </summary>
        /// <param name="pop"></param>
        private async void SureBase(Popup pop)
        {
            // Runs one confirm branch per popup name. A branch that returns early (failed
            // validation or a failed request) leaves the popup open so the user can correct it. A
            // branch that reaches the break falls through to the dispatcher call at the end, which
            // closes the popup.
            switch (pop.Name)
            {
                case "exitPopup":
                    ReLogin();
                    break;
                case "HeadProtraitPopup":
                    try
                    {

                        // A missing or stale path is rejected before any size check or upload. The
                        // return still passes through the finally block below.
                        if (File.Exists(LocalProtofile) == false)
                        {
                            ShowSnackBarMessage("请选择图片文件");
                            return;
                        }
                        var file = new FileInfo(LocalProtofile);
                        // The limit is measured in mebibytes: 10,485,760 bytes (exactly 10 × 1024
                        // × 1024) is rejected, and 10,485,759 bytes passes.
                        if ((Convert.ToDouble(file.Length) / 1024) / 1024 >= 10)
                        {
                            ShowSnackBarMessage("上传头像大小不得大于 10 M");
                            return;
                        }
                        IsProtraitBtnEnabled = false;
                        var accessAddress = await AvatarManager.UploadAsync(LocalProtofile);
                        if (accessAddress != null)
                        {
                            (Window.GetWindow(SnackbarFuzi) as MainWindow).ShowLocalProtofile = accessAddress;
                            ShowLocalProtofile = accessAddress;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log<Default>.Warn("上传用户头像时产生异常：", ex);
                    }
                    finally
                    {
                        IsProtraitBtnEnabled = true;
                    }
                    break;
                case "NickNamePopup":
                    if (string.IsNullOrWhiteSpace(NickName))
                    {
                        ErrorMessageReturn("昵称不能为空");
                        return;
                    }
                    // Rejects a name with an ordinary space anywhere in it. A name made only of
                    // whitespace was already caught by the blank check above.
                    if (NickName.Contains(' ', StringComparison.CurrentCulture))
                    {
                        ErrorMessageReturn("昵称不能含有为空格");
                        return;
                    }
                    IsNickNameBtnEnabled = false;
                    // ConfigureAwait(false) lets the rest of this branch resume on a pool thread.
                    // That is why the popup is closed through the dispatcher at the end instead of
                    // directly.
                    var ok = await GatewayFactory.PostAsync<object>(URLs.User.SetNickName, new
                    {
                        nickname = NickName
                    }).ConfigureAwait(false);
                    if (ok.IsSuccess)
                    {
                        ShowNickName = NickName;
                    }
                    else
                    {
                        ErrorMessageReturn(ok.Message);
                    }
                    IsNickNameBtnEnabled = true;
                    break;
                case "GenderPopup":
                    // With neither flag set, Gender keeps its previous value, which may be null on
                    // first use, and that value is what gets posted.
                    if (IsMaleChecked)
                    {
                        Gender = "MALE";
                    }
                    else if (IsFemaleChecked)
                    {
                        Gender = "FEMALE";
                    }
                    IsGenderBtnEnabled = false;
                    var r1 = await GatewayFactory.PostAsync<object>(URLs.User.SetGender, new
                    {
                        gender = Gender
                    }).ConfigureAwait(false);
                    if (r1.IsSuccess)
                    {
                        // The display label is set only for the two known tokens. Any other value
                        // leaves ShowGender unchanged after a successful post.
                        switch (Gender)
                        {
                            case "MALE":
                                ShowGender = "男";
                                break;
                            case "FEMALE":
                                ShowGender = "女";
                                break;
                        }
                    }
                    else
                    {
                        ErrorMessageReturn(r1.Message);
                    }
                    IsGenderBtnEnabled = true;
                    break;
                case "ReallyNamePopup":
                    if (string.IsNullOrWhiteSpace(ReallyName))
                    {
                        ErrorMessageReturn("姓名不能为空");
                        return;
                    }
                    IsNameEnabled = false;
                    var r2 = await GatewayFactory.PostAsync<object>(URLs.User.SetReallyName, new
                    {
                        realname = ReallyName
                    }).ConfigureAwait(true);
                    if (r2.IsSuccess)
                    {
                        ShowReallyName = ReallyName;
                    }
                    else
                    {
                        ErrorMessageReturn(r2.Message);
                    }
                    IsNameEnabled = true;
                    break;
                case "pop1":
                    // Confirming the first step resets both countdowns and labels, so a fresh
                    // send-code step starts at 60 no matter what an earlier attempt left running.
                    TimerCodeValue1 = 60;
                    timerCode1.Stop();
                    Description1 = "获取验证码";
                    TimerCodeValue2 = 60;
                    timerCode2.Stop();
                    Description2 = "获取验证码";
                    // Only one of pop2 and pop3 opens, depending on the IsPwdChecked radio state.
                    if (!IsPwdChecked.Value)
                    {
                        IsPop3Open = true;
                    }
                    else if (IsPwdChecked == true)
                    {
                        IsPop2Open = true;
                    }
                    break;
                case "pop2":
                    if (string.IsNullOrWhiteSpace(OldPassword))
                    {
                        PasswordWrongInfo = "密码不能为空";
                        ShowSnackBarMessage(PasswordWrongInfo);
                        return;
                    }
                    // A local precheck before the server call. The lookaheads require at least one
                    // digit and one ASCII letter, and the character class excludes whitespace and
                    // CJK ideographs. So "abc12345" passes, while "abcdefgh" and "12345678" are
                    // reported as a wrong password without contacting the server.
                    if (!StringFormatType.ValidationResult(OldPassword, @"^(?![^\d]+$)(?![^a-zA-Z]+$)[^\u4e00-\u9fa5\s]+$", 8))
                    {
                        PasswordWrongInfo = "密码错误";
                        ShowSnackBarMessage(PasswordWrongInfo);
                        return;
                    }
                    // The request starts here and is awaited on the next line. On success,
                    // ModifyPhoneOrPassword moves the flow forward by the current scene.
                    var data = GatewayFactory.PostAsync<object>(URLs.SSO.VerifyPassword, new
                    {
                        currentPassword = OldPassword
                    }).ConfigureAwait(true);
                    var dt = await data;
                    if (dt.IsSuccess)
                    {
                        ModifyPhoneOrPassword();
                    }
                    else
                    {
                        ErrorMessageReturn(dt.Message);
                        return;
                    }
                    break;
                case "pop3":
                    if (string.IsNullOrWhiteSpace(VerificationCode))
                    {
                        ShowSnackBarMessage("验证码不能为空");
                        return;
                    }
                    // Accepts an optional sign, digits and an optional decimal part, so "123456"
                    // and "+12.5" match and "12a4b6" does not. The server call that follows makes
                    // the final decision.
                    if (!StringFormatType.ValidationResult(VerificationCode, @"^(\-|\+?)\d+(\.\d+)?$", 6))
                    {
                        ShowSnackBarMessage("无效的验证码");
                        return;
                    }
                    // Checks the code against the bound number and the scene chosen in
                    // AccountSafe. It must match the scene the code was requested under in
                    // closeWindow.
                    var d = await GatewayFactory.PostAsync<object>(URLs.SSO.CheckCaptcha, new
                    {
                        cellphone = ReallyPhoneNumber,
                        captchaScene = captchaScene.ToString(),
                        verificationCode = VerificationCode
                    }).ConfigureAwait(true);
                    if (d.IsSuccess)
                    {
                        ModifyPhoneOrPassword();
                    }
                    else
                    {
                        ErrorMessageReturn(d.Message);
                        return;
                    }
                    break;
                case "AlterPasswordPopup":
                    // Checked in order: both fields filled, the first meets the letter-and-digit
                    // rule, then both match. Each failure sets PasswordWrongInfo and shows it.
                    if (string.IsNullOrWhiteSpace(NewPassword1) || string.IsNullOrWhiteSpace(NewPassword2))
                    {
                        PasswordWrongInfo = "密码不能为空";
                        ShowSnackBarMessage(PasswordWrongInfo);
                        return;
                    }
                    if (!StringFormatType.ValidationResult(NewPassword1, @"^(?![^\d]+$)(?![^a-zA-Z]+$)[^\u4e00-\u9fa5\s]+$", 8))
                    {
                        PasswordWrongInfo = "密码至少8位且必须含有字母和数字";
                        ShowSnackBarMessage(PasswordWrongInfo);
                        return;
                    }
                    if (!(NewPassword1.Equals(NewPassword2, StringComparison.CurrentCulture)))
                    {
                        PasswordWrongInfo = "两次密码输入不一致";
                        ShowSnackBarMessage(PasswordWrongInfo);
                        return;
                    }
                    var res = await GatewayFactory.PostAsync<object>(URLs.SSO.ChangePassword, new
                    {
                        password = NewPassword1,
                        validationType = ValidationType.PASSWORD.ToString()
                    }).ConfigureAwait(true);
                    if (res.IsSuccess)
                    {
                        // A successful change shows a blocking notice and then restarts through
                        // ReLogin. Everything after it depends on ReLogin.
                        Settings.Default.IsAutoLogin = false;
                        Settings.Default.Save(nameof(Settings.Default.IsAutoLogin));
                        MessageDialog.Show("修改成功，需重新登录", default(MessageButtonCount));
                        ReLogin();
                    }
                    else
                    {
                        ErrorMessageReturn(res.Message);
                        return;
                    }
                    break;
                case "BindingPhonePopup":
                    // The new number is validated again here, because it may have been edited
                    // after its code was sent.
                    if (!CheckPhoneNumber(NewPhoneNumber))
                    {
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(Code2))
                    {
                        ShowSnackBarMessage("验证码不能为空");
                        return;
                    }
                    if (!StringFormatType.ValidationResult(Code2, @"^(\-|\+?)\d+(\.\d+)?$", 6))
                    {
                        ShowSnackBarMessage("无效的验证码");
                        return;
                    }
                    var r3 = await GatewayFactory.PostAsync<object>(URLs.User.ChangePhone, new
                    {
                        cellphone = NewPhoneNumber,
                        verificationCode = Code2,
                        validationType = ValidationType.CELLPHONE.ToString()
                    }).ConfigureAwait(true);
                    if (r3.IsSuccess)
                    {
                        ReallyPhoneNumber = NewPhoneNumber;
                        // Replaces the middle four digits: Remove(3, 4) drops characters 3 to 6,
                        // and Insert puts four asterisks in their place, so 13900001111 becomes
                        // 139****1111.
                        ShowNewPhoneNumber = NewPhoneNumber.Remove(3, 4).Insert(3, "****");
                        Settings.Default.IsAutoLogin = false;
                        Settings.Default.Save(nameof(Settings.Default.IsAutoLogin));
                        MessageDialog.Show("修改成功，需重新登录", default(MessageButtonCount));
                        ReLogin();
                    }
                    else
                    {
                        ErrorMessageReturn(r3.Message);
                        return;
                    }
                    break;
                case "SubjectsPopup":
                    // Gathers the tag ids of every selected subject across all grades. Grades
                    // without a subject list are skipped, and an empty list is posted when nothing
                    // is selected.
                    var tags = new List<string>();
                    for (int i = 0; i < AllGrade.Count; i++)
                    {
                        if (AllGrade[i].Subjects != null)
                        {
                            // Example: if grade A has Math selected and grade B has Math and
                            // English selected, all three tag ids are added. Duplicate ids are
                            // kept here.
                            tags.AddRange(AllGrade?[i].Subjects.Where(x => x.IsSelected == true).Select(m => m.SubjectTagId));
                        }
                    }
                    var data1 = new
                    {
                        tags = tags
                    };
                    var r4 = await GatewayFactory.PostAsync<object>(URLs.Tag.SetConcernedSubjects, data1).ConfigureAwait(true);
                    if (r4.IsSuccess)
                    {
                        tags.Clear();
                        for (int i = 0; i < AllGrade.Count; i++)
                        {
                            if (AllGrade[i].Subjects != null)
                            {
                                tags.AddRange(AllGrade?[i].Subjects.Where(x => x.IsSelected == true).Select(m => m.SubjectName));
                            }
                            // The static subjectsName is rebuilt on every loop pass, so after the
                            // loop it holds the distinct names from all grades joined by commas,
                            // such as "Math,English".
                            subjectsName = string.Join(",", tags.Distinct());
                        }
                        // An empty join becomes null, so the displayed subjects value is null
                        // rather than an empty string.
                        subjectsName = subjectsName.Length >= 1 ? subjectsName : null;
                        ShowTeachingSubjects = subjectsName;
                    }
                    else
                    {
                        ErrorMessageReturn(r4.Message);
                        return;
                    }
                    tags = null;
                    break;
                case "AreaPopup":
                    // Only the province id is required. A missing city or county id becomes an
                    // empty piece in the joined code.
                    if (string.IsNullOrEmpty(SelectedProvinceId))
                    {
                        ErrorMessageReturn("未选择地区");
                        return;
                    }
                    // String concatenation turns null into empty text: ids "11", "1101" and null
                    // give "11,1101,".
                    var da = @SelectedProvinceId + "," + @SelectedLevelCityId + "," + @SelectedCountryCityId;
                    var data2 = new
                    {
                        addressCode = da
                    };
                    var r5 = await GatewayFactory.PostAsync<object>(URLs.User.SetArea, data2).ConfigureAwait(true);
                    if (r5.IsSuccess)
                    {
                        // The display names come from the three name lists at the selected
                        // indices. If any index is -1, the method returns here and the popup stays
                        // open even though the server accepted the code.
                        if (SelectedProvinceIndex >= 0 && SelectedLevelCityIndex >= 0 && SelectedCountryCityIndex >= 0)
                        {
                            UserInfo.StudentProvince = Provinces[SelectedProvinceIndex];
                            UserInfo.StudentCity = LevelCities[SelectedLevelCityIndex];
                            UserInfo.StudentTown = CountryCities[SelectedCountryCityIndex];
                            // The province name is prefixed to whatever MainWindow.CheckAreaName
                            // builds from the city and county names. The saved names in UserInfo
                            // are later used by OpenedPopup and the loaders to pre-select entries.
                            ShowArea = Provinces[SelectedProvinceIndex] + MainWindow.CheckAreaName(LevelCities[SelectedLevelCityIndex], CountryCities[SelectedCountryCityIndex]);
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        ErrorMessageReturn(r5.Message);
                        return;
                    }
                    break;
                default:
                    break;
            }
            // The single close point for branches that reached break. Going through the dispatcher
            // returns to the UI thread after awaits that may have resumed elsewhere.
            await Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                pop.IsOpen = false;
            }));
        }
        /// <summary>
        /// 根据验证码场景更改数据
        /// </summary>
        private void ModifyPhoneOrPassword()
        {
            // Switches on the scene set in AccountSafe. Any other scene changes no flag.
            if (captchaScene == CaptchaType.CHANGE_PASSWORD)
            {
                PasswordModify = true;
            }
            else if (captchaScene == CaptchaType.CHANGE_CELLPHONE)
            {
                PhoneModify = true;
            }
        }
        /// <summary>
        /// Popup初始化加载命令
        /// </summary>
        /// <param name="pop"></param>
        private void OpenedPopup(Popup pop)
        {
            // Seeds each popup's editable fields from the displayed values when it opens, so
            // cancelling an earlier edit never carries into the next one. A null popup matches no
            // case.
            switch (pop?.Name)
            {
                case "HeadProtraitPopup":
                    LocalProtofile = ShowLocalProtofile;
                    break;
                case "NickNamePopup":
                    NickName = ShowNickName;
                    break;
                case "GenderPopup":
                    switch (ShowGender)
                    {
                        case "男":
                            IsMaleChecked = true;
                            break;
                        case "女":
                            IsFemaleChecked = true;
                            break;
                    }
                    break;
                case "ReallyNamePopup":
                    ReallyName = ShowReallyName;
                    break;
                case "AreaPopup":
                    // Selects the saved province. If it is found, the method returns and the lists
                    // stay as they are. If it is not found, the index becomes -1 and the city and
                    // county lists and indices are cleared.
                    SelectedProvinceIndex = Provinces.IndexOf(UserInfo.StudentProvince);
                    if (SelectedProvinceIndex >= 0)
                    {
                        return;
                    }
                    SelectedLevelCityIndex = -1;
                    LevelCities.Clear();
                    CountryCities.Clear();
                    SelectedCountryCityIndex = -1;
                    break;
                case "SubjectsPopup":
                    // Subjects can be chosen only after GetSubjects has loaded AllGrade. Otherwise
                    // the popup closes at once with a retry warning.
                    if (AllGrade != null && AllGrade.Count > 0)
                    {
                        QuerySelectedSubjects();
                    }
                    else
                    {
                        pop.IsOpen = false;
                        Toast.Show("请求失败，请稍后重试...", NoticeType.Warning);
                    }
                    break;
            }
        }
        /// <summary>
        /// 省改变命令
        /// </summary>
        private void ProvinceSelectionChanged()
        {
            // Does nothing until province ids are loaded and an index is selected. It then starts
            // the city request and records the chosen province id.
            if (provincesId.Count <= 0 || SelectedProvinceIndex < 0)
            {
                return;
            }
            // GetLevelCityes is async void, so it returns right away, and the city list updates
            // later when the response arrives.
            GetLevelCityes(provincesId[SelectedProvinceIndex]);
            SelectedProvinceId = provincesId[SelectedProvinceIndex];
        }
        /// <summary>
        /// 市改变命令
        /// </summary>
        private void LevelCitySelectionChanged()
        {
            // Works like the province handler one level down. It loads the counties of the chosen
            // city and records that city's id.
            if (levelCitiesId.Count <= 0 || SelectedLevelCityIndex < 0)
            {
                return;
            }
            GetCountryCities(levelCitiesId[SelectedLevelCityIndex]);
            SelectedLevelCityId = levelCitiesId[SelectedLevelCityIndex];
        }
        /// <summary>
        /// 县改变状态命令
        /// </summary>
        private void CountryCitySelectionChanged()
        {
            // The last level has nothing further to fetch. It only records the selected county's
            // id for AreaPopup.
            if (countryCitiesId.Count <= 0 || SelectedCountryCityIndex < 0) return;
            SelectedCountryCityId = countryCitiesId[SelectedCountryCityIndex];
        }
        /// <summary>
        /// 清除缓存
        /// </summary>
        private void ClearCache()
        {
            // Re-reads the size after cleaning, so the displayed figure matches what remains.
            CefSharpLoader.CleanCache();
            ShowCache = CefSharpLoader.GetCacheSize();
        }
        /// <summary>
        /// 获取文件大小
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        private double GetDirectorySize(string directory)
        {
            // Adds up sizes recursively: a file path returns its own length, and a directory
            // returns the sum over its entries. A folder holding a 100-byte file and a subfolder
            // with a 50-byte file gives 150.
            double size = 0;
            if (File.Exists(directory))
            {
                return new FileInfo(directory).Length;
            }
            else
            {
                foreach (string item in Directory.GetFileSystemEntries(directory))
                {
                    size += GetDirectorySize(item);
                }
            }
            return size;
        }
        /// <summary>
        /// 打开文件夹
        /// </summary>
        private void OpenDirectory()
        {
            // Opens the configured download folder in Explorer.
            Shell.Execute("explorer.exe", Settings.Default.Downloads, false);
        }
        /// <summary>
        /// 修改文件夹
        /// </summary>
        private void ModifyDirectory()
        {
            // The dialog starts at the current download folder. Only OK saves, and only the
            // Downloads setting is persisted.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.SelectedPath = Settings.Default.Downloads;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Settings.Default.Downloads = dialog.SelectedPath;
                    Settings.Default.Save(nameof(Settings.Default.Downloads));
                }
            }
        }
        /// <summary>
        /// 检查更新
        /// </summary>
        private async void CheckUpdate()
        {
            // A null result is treated as a network failure. An empty result, or one that
            // UpdateManager.IsLatest rejects, shows the up-to-date text.
            var info = await UpdateManager.GetVersionInfoAsync().ConfigureAwait(true);
            if (info != null)
            {
                if (info.IsEmpty)
                {
                    UpdateContent = "已为最新版";
                    HasNewVersion = false;
                }
                else if (UpdateManager.IsLatest(info))
                {
                    // When UpdateManager.IsLatest returns true for the fetched info, the page
                    // offers an update and shows the server's version as NewVersion.
                    HasNewVersion = true;
                    NewVersion = info.Version;
                }
                else
                {
                    UpdateContent = "已为最新版";
                    HasNewVersion = false;
                }
            }
            else
            {
                UpdateContent = "检查更新";
                ErrorMessageReturn("网络异常，请重试");
            }
        }
        /// <summary>
        /// 点击超链接
        /// </summary>
        /// <param name="url"></param>
        private void UserProtocolHyperlink(string url)
        {
            // Passes the link text to Explorer through Shell.Execute. How it opens is up to that
            // executable.
            Shell.Execute("explorer", url, false);
        }
        /// <summary>
        /// 关闭弹窗
        /// </summary>
        /// <param name="pop"></param>
        private void ClosePopup(Popup pop)
        {
            // Closes the popup with no reset of fields, unlike SureBase. Editable values are
            // refreshed on the next opening instead.
            pop.IsOpen = false;
        }
        #region 编辑资料业务逻辑
        /// <summary>
        /// 获取地区
        /// </summary>
        private async void GetArea()
        {
            // Requests the province list once, at construction. Names and ids are added in the
            // same loop, so the two lists stay index-aligned.
            var areaRtn = await GatewayFactory.GetAsync<object>(URLs.User.GetProvinces).ConfigureAwait(true);
            var ji = areaRtn.Data as JArray;
            if (areaRtn.IsSuccess)
            {
                // A successful response replaces the six collections, empty until then.
                InitSchools();
                for (int i = 0; i < ji.Count; i++)
                {
                    Provinces.Add(ji[i].Value<string>("areaName"));
                    provincesId.Add(ji[i].Value<string>("id"));
                }
            }
            else
            {
                ShowSnackBarMessage(areaRtn.Message);
            }
        }
        /// <summary>
        /// 初始化省市县集合
        /// </summary>
        private void InitSchools()
        {
            // Creates new instances rather than clearing the old ones. Each private setter raises
            // PropertyChanged, so bound lists switch to the new collections.
            Provinces = new ObservableCollection<string>();
            LevelCities = new ObservableCollection<string>();
            CountryCities = new ObservableCollection<string>();
            provincesId = new ObservableCollection<string>();
            levelCitiesId = new ObservableCollection<string>();
            countryCitiesId = new ObservableCollection<string>();
        }
        /// <summary>
        /// 获取市
        /// </summary>
        /// <param name="provinceId"></param>
        private async void GetLevelCityes(string provinceId)
        {
            // Cities and counties come from the same endpoint with the parent id appended, so one
            // query per level walks the hierarchy.
            var levelCityRtn = await GatewayFactory.GetAsync<object>(URLs.User.GetLevelCities + provinceId).ConfigureAwait(true);
            var ji = levelCityRtn.Data as JArray;
            if (levelCityRtn.IsSuccess)
            {
                LevelCities.Clear();
                levelCitiesId.Clear();
                for (int i = 0; i < ji.Count; i++)
                {
                    LevelCities.Add(ji[i].Value<string>("areaName"));
                    levelCitiesId.Add(ji[i].Value<string>("id"));
                }
                // Selects the user's saved city if the new list contains it, and falls back to the
                // first entry otherwise. It then loads that city's counties.
                SelectedLevelCityIndex = (LevelCities.IndexOf(UserInfo.StudentCity) < 0) ? 0 : LevelCities.IndexOf(UserInfo.StudentCity);
                GetCountryCities(levelCitiesId[SelectedLevelCityIndex]);
            }
            else
            {
                ShowSnackBarMessage(levelCityRtn.Message);
            }
        }
        /// <summary>
        /// 获取县
        /// </summary>
        /// <param name="levelCityId"></param>
        private async void GetCountryCities(string levelCityId)
        {
            // Replaces both county lists in place, keeping names and ids aligned, and reuses the
            // city endpoint with the chosen city's id.
            var countryCityIdRtn = await GatewayFactory.GetAsync<object>(URLs.User.GetLevelCities + levelCityId).ConfigureAwait(true);
            var ji = countryCityIdRtn.Data as JArray;
            if (countryCityIdRtn.IsSuccess)
            {
                CountryCities.Clear();
                countryCitiesId.Clear();
                for (int i = 0; i < ji.Count; i++)
                {
                    CountryCities.Add(ji[i].Value<string>("areaName"));
                    countryCitiesId.Add(ji[i].Value<string>("id"));
                }
                // Like the city step: selects the saved county when present, and the first entry
                // otherwise.
                SelectedCountryCityIndex = (CountryCities.IndexOf(UserInfo.StudentTown) < 0) ? 0 : CountryCities.IndexOf(UserInfo.StudentTown);
            }
            else
            {
                ShowSnackBarMessage(countryCityIdRtn.Message);
            }
        }
        #endregion

        #region 课程领域业务逻辑
        /// <summary>
        /// 所有课程
        /// </summary>
        async void GetSubjects()
        {
            // The result is tested through its own conversion to bool. On failure AllGrade stays
            // null, which makes the subjects popup refuse to open.
            var data = await GatewayFactory.GetAsync<List<GradeSelected>>((URLs.Tag.AllSubjects)).ConfigureAwait(true);
            if (data)
            {
                AllGrade = new ObservableCollection<GradeSelected>(data.Data);
            }
        }
        /// <summary>
        /// Static, so the last joined names are shared by every instance of this view model.
        /// </summary>
        static string subjectsName = string.Empty;
        /// <summary>
        /// 查询当前选中的课程
        /// </summary>
        async void QuerySelectedSubjects()
        {
            // Rebuilds selection state from the server. Every subject is unselected first, then
            // the ones whose tag id is in TagIds are selected. For example, TagIds {7} with
            // subjects 5 and 7 leaves only 7 selected.
            var data = await GatewayFactory.GetAsync<SubjectInfo>(URLs.Tag.GetConcernedSubjects).ConfigureAwait(true);
            if (data.IsSuccess && data.Data != null && AllGrade != null)
            {
                for (int i = 0; i < AllGrade.Count; i++)
                {
                    if (AllGrade[i].Subjects == null)
                    {
                        continue;
                    }
                    // Clearing before marking makes sure that tags dropped on the server, or
                    // ticked but not saved in an earlier session, do not stay checked.
                    AllGrade[i].Subjects.ForEach(x => x.IsSelected = false);
                    var result = AllGrade[i].Subjects.Where(x => data.Data.TagIds.Contains(x.SubjectTagId));
                    result?.ToList().ForEach(m => m.IsSelected = true);
                }
            }
        }
        #endregion
        #endregion
    }
}
