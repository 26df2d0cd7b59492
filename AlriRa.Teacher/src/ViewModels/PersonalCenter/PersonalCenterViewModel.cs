/*
 * Backs a WPF personal-center page whose popups edit buffers for nickname, gender, real name,
 * avatar and area. SureBase, keyed on the popup's Name, validates the buffer, posts it through
 * App.Gateway and, on success, copies the result into the matching Show* property. For password or
 * phone changes, AccountSafe picks the captcha scene, pop1 opens password (pop2) or SMS (pop3)
 * verification, and success sets PasswordModify or PhoneModify. SMS codes are requested when a
 * sliding-check dialog returns through closeWindow, which starts one of two 60-step countdowns.
 * Province, city and county lists cascade through parallel name and id collections.
 * LoadedUserControl must run before any snackbar message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CefSharp.Wpf;
using System.Windows.Controls.Primitives;

using AlriRa.Chromium;
using AlriRa.Diagnostics;
using AlriRa.Net.Http;
using AlriRa.Logger;
using AlriRa.Teacher.Communal;
using AlriRa.Teacher.Entity.Utility;
using AlriRa.Teacher.Models;
using AlriRa.Teacher.Models.PersonalCenter;
using AlriRa.Teacher.Models.LoginRegister;
using AlriRa.Teacher.Net.Http;
using AlriRa.Teacher.Properties;
using AlriRa.Teacher.Windows.Controls;
using AlriRa.Windows;
using AlriRa.Windows.Controls;

using MaterialDesignThemes.Wpf;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Prism.Commands;

using DesktopUniversalCustomControl.CustomView.MsgDlg;

namespace AlriRa.Teacher.ViewModels.PersonalCenter
{
    /// <summary>
    /// 个人中心的ViewModel
    /// </summary>
    public class PersonalCenterViewModel : WindowBaseModel
    {
        /// <summary>
        /// Every command below is created once in InitCommand, which the constructor runs; the
        /// properties exist so the view can bind to them.
        /// </summary>
        private DelegateCommand provinceSelectionChangedCommand;
        private DelegateCommand cityselectionChangedCommand;
        private DelegateCommand countryCitySelectionChangedCommand;
        private DelegateCommand exitCurrentUserCommand;
        private DelegateCommand<UserControl> loadedPersonalCommand;
        private DelegateCommand<Popup> sureBaseCommand;
        private DelegateCommand<RichTextBox> introduceTeacherCommand;
        private DelegateCommand<Popup> closePopupCommand;
        private DelegateCommand<Popup> openedPopupCommand;
        private DelegateCommand<RadioButton> selectedProtofileCommand;
        private DelegateCommand<ToggleButton> accountSafeCommand;
        private DelegateCommand<Popup> lastStepCommand;
        private DelegateCommand<ToggleButton> sendCaptchaCommand;
        private DelegateCommand<ToggleButton> sendCaptchaByNewPhoneCommand;
        private DelegateCommand<ChromiumWebBrowser> slidingLoadedCommand;
        private DelegateCommand clearCacheCommand;
        private DelegateCommand openDirectoryCommand;
        private DelegateCommand modifyDirectoryCommand;
        private DelegateCommand checkUpdateCommand;
        private DelegateCommand updateCommand;
        private DelegateCommand userProtocolHyperlinkCommand;
        private DelegateCommand teacherProtocolHyperlinkCommand;

        /// <summary>
        /// The constructor sets this to the most recently created instance. GetViewModel returns
        /// it, and returns null before any instance exists.
        /// </summary>
        private static PersonalCenterViewModel personalCenterViewModel;

        /// <summary>
        /// Like every property here, the setter returns early on an equal value, so PropertyChanged
        /// fires only on a real change and re-binding the same command is a no-op.
        /// </summary>
        public DelegateCommand ProvinceSelectionChangedCommand
        {
            get { return provinceSelectionChangedCommand; }
            set
            {
                if (Equals(provinceSelectionChangedCommand, value))
                {
                    return;
                }
                provinceSelectionChangedCommand = value;
                OnPropertyChanged(nameof(ProvinceSelectionChangedCommand));
            }
        }

        public DelegateCommand LevelCitySelectionChangedCommand
        {
            get { return cityselectionChangedCommand; }
            set
            {
                if (Equals(cityselectionChangedCommand, value))
                {
                    return;
                }
                cityselectionChangedCommand = value;
                OnPropertyChanged(nameof(LevelCitySelectionChangedCommand));
            }
        }

        public DelegateCommand CountryCitySelectionChangedCommand
        {
            get { return countryCitySelectionChangedCommand; }
            set
            {
                if (Equals(countryCitySelectionChangedCommand, value))
                {
                    return;
                }
                countryCitySelectionChangedCommand = value;
                OnPropertyChanged(nameof(CountryCitySelectionChangedCommand));
            }
        }

        public DelegateCommand ExitCurrentUserCommand
        {
            get { return exitCurrentUserCommand; }
            set
            {
                if (Equals(exitCurrentUserCommand, value))
                {
                    return;
                }
                exitCurrentUserCommand = value;
                OnPropertyChanged(nameof(ExitCurrentUserCommand));
            }
        }

        public DelegateCommand<UserControl> LoadedPersonalCommand
        {
            get { return loadedPersonalCommand; }
            set
            {
                if (Equals(LoadedPersonalCommand, value))
                {
                    return;
                }
                loadedPersonalCommand = value;
                OnPropertyChanged(nameof(LoadedPersonalCommand));
            }
        }

        public DelegateCommand<Popup> SureBaseCommand
        {
            get { return sureBaseCommand; }
            set
            {
                if (Equals(SureBaseCommand, value))
                {
                    return;
                }
                sureBaseCommand = value;
                OnPropertyChanged(nameof(SureBaseCommand));
            }
        }

        public DelegateCommand<RichTextBox> IntroduceTeacherCommand
        {
            get { return introduceTeacherCommand; }
            set
            {
                if (Equals(IntroduceTeacherCommand, value))
                {
                    return;
                }
                introduceTeacherCommand = value;
                OnPropertyChanged(nameof(IntroduceTeacherCommand));
            }
        }

        public DelegateCommand<Popup> ClosePopupCommand
        {
            get { return closePopupCommand; }
            set
            {
                if (Equals(ClosePopupCommand, value))
                {
                    return;
                }
                closePopupCommand = value;
                OnPropertyChanged(nameof(ClosePopupCommand));
            }
        }

        public DelegateCommand<Popup> OpenedPopupCommand
        {
            get { return openedPopupCommand; }
            set
            {
                if (Equals(OpenedPopupCommand, value))
                {
                    return;
                }
                openedPopupCommand = value;
                OnPropertyChanged(nameof(OpenedPopupCommand));
            }
        }

        public DelegateCommand<RadioButton> SelectedProtofileCommand
        {
            get { return selectedProtofileCommand; }
            set
            {
                if (Equals(SelectedProtofileCommand, value))
                {
                    return;
                }
                selectedProtofileCommand = value;
                OnPropertyChanged(nameof(SelectedProtofileCommand));
            }
        }

        public DelegateCommand<ToggleButton> AccountSafeCommand
        {
            get { return accountSafeCommand; }
            set
            {
                if (Equals(AccountSafeCommand, value))
                {
                    return;
                }
                accountSafeCommand = value;
                OnPropertyChanged(nameof(AccountSafeCommand));
            }
        }

        public DelegateCommand<Popup> LastStepCommand
        {
            get { return lastStepCommand; }
            set
            {
                if (Equals(LastStepCommand, value))
                {
                    return;
                }
                lastStepCommand = value;
                OnPropertyChanged(nameof(LastStepCommand));
            }
        }

        public DelegateCommand<ToggleButton> SendCaptchaCommand
        {
            get { return sendCaptchaCommand; }
            set
            {
                if (Equals(SendCaptchaCommand, value))
                {
                    return;
                }
                sendCaptchaCommand = value;
                OnPropertyChanged(nameof(SendCaptchaCommand));
            }
        }

        public DelegateCommand<ToggleButton> SendCaptchaByNewPhoneCommand
        {
            get { return sendCaptchaByNewPhoneCommand; }
            set
            {
                if (Equals(SendCaptchaByNewPhoneCommand, value))
                {
                    return;
                }
                sendCaptchaByNewPhoneCommand = value;
                OnPropertyChanged(nameof(SendCaptchaByNewPhoneCommand));
            }
        }

        public DelegateCommand<ChromiumWebBrowser> SlidingLoadedCommand
        {
            get { return slidingLoadedCommand; }
            set
            {
                if (Equals(SlidingLoadedCommand, value))
                {
                    return;
                }
                slidingLoadedCommand = value;
                OnPropertyChanged(nameof(SlidingLoadedCommand));
            }
        }

        public DelegateCommand ClearCacheCommand
        {
            get { return clearCacheCommand; }
            set
            {
                if (Equals(clearCacheCommand, value))
                {
                    return;
                }
                clearCacheCommand = value;
                OnPropertyChanged(nameof(ClearCacheCommand));
            }
        }

        public DelegateCommand OpenDirectoryCommand
        {
            get { return openDirectoryCommand; }
            set
            {
                if (Equals(openDirectoryCommand, value))
                {
                    return;
                }
                openDirectoryCommand = value;
                OnPropertyChanged(nameof(OpenDirectoryCommand));
            }
        }

        public DelegateCommand ModifyDirectoryCommand
        {
            get { return modifyDirectoryCommand; }
            set
            {
                if (Equals(modifyDirectoryCommand, value))
                {
                    return;
                }
                modifyDirectoryCommand = value;
                OnPropertyChanged(nameof(ModifyDirectoryCommand));
            }
        }

        public DelegateCommand CheckUpdateCommand
        {
            get { return checkUpdateCommand; }
            set
            {
                if (Equals(checkUpdateCommand, value))
                {
                    return;
                }
                checkUpdateCommand = value;
                OnPropertyChanged(nameof(CheckUpdateCommand));
            }
        }

        public DelegateCommand UpdateCommand
        {
            get { return updateCommand; }
            set
            {
                if (Equals(updateCommand, value))
                {
                    return;
                }
                updateCommand = value;
                OnPropertyChanged(nameof(UpdateCommand));
            }
        }

        public DelegateCommand UserProtocolHyperlinkCommand
        {
            get { return userProtocolHyperlinkCommand; }
            set
            {
                if (Equals(userProtocolHyperlinkCommand, value))
                {
                    return;
                }
                userProtocolHyperlinkCommand = value;
                OnPropertyChanged(nameof(UserProtocolHyperlinkCommand));
            }
        }

        public DelegateCommand TeacherProtocolHyperlinkCommand
        {
            get { return teacherProtocolHyperlinkCommand; }
            set
            {
                if (Equals(teacherProtocolHyperlinkCommand, value))
                {
                    return;
                }
                teacherProtocolHyperlinkCommand = value;
                OnPropertyChanged(nameof(TeacherProtocolHyperlinkCommand));
            }
        }

        /// <summary>
        /// Edit buffer for the avatar popup. OpenedPopup copies ShowLocalProtofile into it, and
        /// SelectedProtofile replaces it with the chosen file path. SureBase checks File.Exists on
        /// it before uploading, so a non-file value such as a remote image address is refused.
        /// </summary>
        private string localProtofile;
        public string LocalProtofile
        {
            get { return localProtofile; }
            set
            {
                if (string.Equals(localProtofile, value))
                {
                    return;
                }
                localProtofile = value;
                OnPropertyChanged(nameof(LocalProtofile));
            }
        }

        /// <summary>
        /// Committed avatar value. SureBase sets it only from a non-null result of
        /// AvatarManager.UploadAsync, and pushes the same value to the hosting MainWindow.
        /// </summary>
        private string showLocalProtofile;
        public string ShowLocalProtofile
        {
            get { return showLocalProtofile; }
            set
            {
                if (string.Equals(showLocalProtofile, value))
                {
                    return;
                }
                showLocalProtofile = value;
                OnPropertyChanged(nameof(ShowLocalProtofile));
            }
        }

        /// <summary>
        /// Set by ExitCurrentUser: true only when no open window implements IPreventable.
        /// </summary>
        private bool isExit;
        public bool IsExit
        {
            get { return isExit; }
            set
            {
                if (isExit == value)
                {
                    return;
                }
                isExit = value;
                OnPropertyChanged(nameof(IsExit));
            }
        }

        /// <summary>
        /// NickName is the popup's edit buffer and ShowNickName the committed value. The buffer is
        /// refilled from ShowNickName each time the popup opens, so edits left after a cancel are
        /// discarded.
        /// </summary>
        private string nickName;
        public string NickName
        {
            get { return nickName; }
            set
            {
                if (string.Equals(nickName, value))
                {
                    return;
                }
                nickName = value;
                OnPropertyChanged(nameof(NickName));
            }
        }

        private string showNickName;
        public string ShowNickName
        {
            get { return showNickName; }
            set
            {
                if (string.Equals(showNickName, value))
                {
                    return;
                }
                showNickName = value;
                OnPropertyChanged(nameof(ShowNickName));
            }
        }

        /// <summary>
        /// Holds the value sent to the server, "MALE" or "FEMALE". ShowGender holds the displayed
        /// label and is set only after the server accepts the value.
        /// </summary>
        private string gender;
        public string Gender
        {
            get { return gender; }
            set
            {
                if (string.Equals(gender, value))
                {
                    return;
                }
                gender = value;
                OnPropertyChanged(nameof(Gender));
            }
        }

        private string showArea;
        public string ShowArea
        {
            get { return showArea; }
            set
            {
                if (string.Equals(showArea, value))
                {
                    return;
                }
                showArea = value;
                OnPropertyChanged(nameof(ShowArea));
            }
        }

        /// <summary>
        /// Radio states for the gender popup. OpenedPopup sets one of them from ShowGender.
        /// SureBase tests IsMaleChecked first, so if both are true, "MALE" is sent.
        /// </summary>
        private bool isFemaleChecked;
        public bool IsFemaleChecked
        {
            get { return isFemaleChecked; }
            set
            {
                if (isFemaleChecked == value)
                {
                    return;
                }
                isFemaleChecked = value;
                OnPropertyChanged(nameof(IsFemaleChecked));
            }
        }

        private bool isMaleChecked;
        public bool IsMaleChecked
        {
            get { return isMaleChecked; }
            set
            {
                if (isMaleChecked == value)
                {
                    return;
                }
                isMaleChecked = value;
                OnPropertyChanged(nameof(IsMaleChecked));
            }
        }

        private string showGender;
        public string ShowGender
        {
            get { return showGender; }
            set
            {
                if (string.Equals(showGender, value))
                {
                    return;
                }
                showGender = value;
                OnPropertyChanged(nameof(ShowGender));
            }
        }

        /// <summary>
        /// Edit buffer for the real-name popup. SureBase refuses it when it is null, empty or
        /// whitespace.
        /// </summary>
        private string reallyName;
        public string ReallyName
        {
            get { return reallyName; }
            set
            {
                if (string.Equals(reallyName, value))
                {
                    return;
                }
                reallyName = value;
                OnPropertyChanged(nameof(ReallyName));
            }
        }

        private string showReallyName;
        public string ShowReallyName
        {
            get { return showReallyName; }
            set
            {
                if (string.Equals(showReallyName, value))
                {
                    return;
                }
                showReallyName = value;
                OnPropertyChanged(nameof(ShowReallyName));
            }
        }

        /// <summary>
        /// Checked in the pop2 branch, first against the local password pattern and then by the
        /// server's VerifyPassword call.
        /// </summary>
        private string oldPassword;
        public string OldPassword
        {
            get { return oldPassword; }
            set
            {
                if (string.Equals(oldPassword, value))
                {
                    return;
                }
                oldPassword = value;
                OnPropertyChanged(nameof(OldPassword));
            }
        }

        /// <summary>
        /// NewPassword1 and NewPassword2 must both be non-blank, NewPassword1 must match the
        /// password pattern, and the two must be equal under ordinal comparison before
        /// ChangePassword is posted.
        /// </summary>
        private string newPassword1;
        public string NewPassword1
        {
            get { return newPassword1; }
            set
            {
                if (string.Equals(newPassword1, value))
                {
                    return;
                }
                newPassword1 = value;
                OnPropertyChanged(nameof(NewPassword1));
            }
        }

        private string newPassword2;
        public string NewPassword2
        {
            get { return newPassword2; }
            set
            {
                if (string.Equals(newPassword2, value))
                {
                    return;
                }
                newPassword2 = value;
                OnPropertyChanged(nameof(NewPassword2));
            }
        }

        
        /// <summary>
        /// Holds the last password validation message. The same text is also queued to the
        /// snackbar.
        /// </summary>
        private string passwordWrongInfo;
        public string PasswordWrongInfo
        {
            get { return passwordWrongInfo; }
            set
            {
                if (string.Equals(passwordWrongInfo, value))
                {
                    return;
                }
                passwordWrongInfo = value;
                OnPropertyChanged(nameof(PasswordWrongInfo));
            }
        }

        private string code1;

        public string Code1
        {
            get { return code1; }
            set
            {
                if (string.Equals(code1, value))
                {
                    return;
                }

                code1 = value;
                OnPropertyChanged(nameof(Code1));
            }
        }

        /// <summary>
        /// SMS code typed in the pop3 step. A null value is sent as an empty string to
        /// CheckCaptcha.
        /// </summary>
        private string verificationCode;
        public string VerificationCode
        {
            get { return verificationCode; }
            set
            {
                if (string.Equals(verificationCode, value))
                {
                    return;
                }
                verificationCode = value;
                OnPropertyChanged(nameof(VerificationCode));
            }
        }


        /// <summary>
        /// Code for the new number, sent as verificationCode with ChangePhone.
        /// </summary>
        private string code2;

        public string Code2
        {
            get { return code2; }
            set
            {
                if (string.Equals(code2, value))
                {
                    return;
                }
                code2 = value;
                OnPropertyChanged(nameof(Code2));
            }
        }

        private string newPhoneNumber;
        public string NewPhoneNumber
        {
            get { return newPhoneNumber; }
            set
            {
                if (string.Equals(newPhoneNumber, value))
                {
                    return;
                }
                newPhoneNumber = value;
                OnPropertyChanged(nameof(NewPhoneNumber));
            }
        }

        /// <summary>
        /// Masked form of the bound number, built in SureBase after a successful phone change.
        /// </summary>
        private string showNewPhoneNumber;
        public string ShowNewPhoneNumber
        {
            get { return showNewPhoneNumber; }
            set
            {
                if (string.Equals(showNewPhoneNumber, value))
                {
                    return;
                }
                showNewPhoneNumber = value;
                OnPropertyChanged(nameof(ShowNewPhoneNumber));
            }
        }

        /// <summary>
        /// The currently bound number. It is the target of the SEND_SMS sliding check in
        /// SendCaptcha and of CheckCaptcha in pop3.
        /// </summary>
        private string reallyPhoneNumber;
        public string ReallyPhoneNumber
        {
            get { return reallyPhoneNumber; }
            set
            {
                if (string.Equals(reallyPhoneNumber, value))
                {
                    return;
                }
                reallyPhoneNumber = value;
                OnPropertyChanged(nameof(ReallyPhoneNumber));
            }
        }

        private string schoolName;
        public string SchoolName
        {
            get { return schoolName; }
            set
            {
                if (string.Equals(schoolName, value))
                {
                    return;
                }
                schoolName = value;
                OnPropertyChanged(nameof(SchoolName));
            }
        }

        private string showSchoolName;
        public string ShowSchoolName
        {
            get { return showSchoolName; }
            set
            {
                if (string.Equals(showSchoolName, value))
                {
                    return;
                }
                showSchoolName = value;
                OnPropertyChanged(nameof(ShowSchoolName));
            }
        }

        /// <summary>
        /// The Is*BtnEnabled flags follow one pattern: the matching SureBase or IntroduceTeacher
        /// branch clears a flag while its request is in flight and sets it back afterwards.
        /// </summary>
        private bool isSchoolBtnEnabled = true;

        public bool IsSchoolBtnEnabled
        {
            get { return isSchoolBtnEnabled; }
            set
            {
                if (isSchoolBtnEnabled == value)
                {
                    return;
                }
                isSchoolBtnEnabled = value;
                OnPropertyChanged(nameof(IsSchoolBtnEnabled));
            }
        }

        private string showTeacherInformation;

        public string ShowTeacherInformation
        {
            get { return showTeacherInformation; }
            set
            {
                if (string.Equals(showTeacherInformation, value))
                {
                    return;
                }
                showTeacherInformation = value;
                OnPropertyChanged(nameof(ShowTeacherInformation));
            }
        }

        private string teacherInformation;

        public string TeacherInformation
        {
            get { return teacherInformation; }
            set
            {
                if (string.Equals(teacherInformation, value))
                {
                    return;
                }
                teacherInformation = value;
                OnPropertyChanged(nameof(TeacherInformation));
            }
        }

        private string title;
        public string Title
        {
            get => title;
            set
            {
                if(string.Equals(title,value))
                {
                    return;
                }
                title = value;
                OnPropertyChanged(nameof(Title));
            }

        }

        /// <summary>
        /// AccountSafe and LastStep set this to true.
        /// </summary>
        private bool startModify;
        public bool StartModify
        {
            get { return startModify; }
            set
            {
                if (startModify == value)
                {
                    return;
                }
                startModify = value;
                OnPropertyChanged(nameof(StartModify));
            }
        }
        /// <summary>
        /// PasswordModify and PhoneModify are set to true by ModifyPhoneOrPassword, after the
        /// password or SMS code has been verified, according to captchaScene.
        /// </summary>
        private bool passwordModify;
        public bool PasswordModify
        {
            get { return passwordModify; }
            set
            {
                if (passwordModify == value)
                {
                    return;
                }
                passwordModify = value;
                OnPropertyChanged(nameof(PasswordModify));
            }
        }
        private bool phoneModify;
        public bool PhoneModify
        {
            get { return phoneModify; }
            set
            {
                if (phoneModify == value)
                {
                    return;
                }
                phoneModify = value;
                OnPropertyChanged(nameof(PhoneModify));
            }
        }

        private string verifyCode;
        public string VerifyCode
        {
            get { return verifyCode; }
            set
            {
                if (string.Equals(verifyCode, value))
                {
                    return;
                }
                verifyCode = value;
                OnPropertyChanged(nameof(VerifyCode));
            }
        }

        /// <summary>
        /// Chooses the verification route in the pop1 branch: true opens pop2 (old password), false
        /// opens pop3 (SMS code), and null opens neither.
        /// </summary>
        private bool? isPwdChecked = true;
        public bool? IsPwdChecked
        {
            get { return isPwdChecked; }
            set
            {
                if (Equals(IsPwdChecked, value))
                {
                    return;
                }
                isPwdChecked = value;
                OnPropertyChanged(nameof(IsPwdChecked));
            }
        }
        private bool? isPhoneChecked;
        public bool? IsPhoneChecked
        {
            get { return isPhoneChecked; }
            set
            {
                if (Equals(IsPhoneChecked, value))
                {
                    return;
                }
                isPhoneChecked = value;
                OnPropertyChanged(nameof(IsPhoneChecked));
            }
        }
        private bool isPop2Open;
        public bool IsPop2Open
        {
            get { return isPop2Open; }
            set
            {
                if (isPop2Open == value)
                {
                    return;
                }
                isPop2Open = value;
                OnPropertyChanged(nameof(IsPop2Open));
            }
        }

        /// <summary>
        /// closeWindow checks this before PhoneModify, so while pop3 is open an SMS goes to
        /// ReallyPhoneNumber under the current scene rather than to the new number.
        /// </summary>
        private bool isPop3Open;
        public bool IsPop3Open
        {
            get { return isPop3Open; }
            set
            {
                if (isPop3Open == value)
                {
                    return;
                }
                isPop3Open = value;
                OnPropertyChanged(nameof(IsPop3Open));
            }
        }
        /// <summary>
        /// Returns the static instance set by the constructor.
        /// </summary>
        public static PersonalCenterViewModel GetViewModel()
        {
            return personalCenterViewModel;
        }

        /// <summary>
        /// Filled from CefSharpLoader.GetCacheSize when the control loads and again after
        /// ClearCache.
        /// </summary>
        private double showCache = 0;

        public double ShowCache
        {
            get { return showCache; }
            set
            {
                if (showCache == value)
                {
                    return;
                }

                showCache = value;
                OnPropertyChanged(nameof(ShowCache));
            }
        }

        private bool hasNewVersion = false;

        public bool HasNewVersion
        {
            get { return hasNewVersion; }
            set
            {
                if (hasNewVersion == value)
                {
                    return;
                }
                hasNewVersion = value;
                OnPropertyChanged(nameof(HasNewVersion));
            }
        }

        /// <summary>
        /// Caption of the update button. CheckUpdate sets it to the "latest" text when there is no
        /// update, and resets it to this default when the check fails.
        /// </summary>
        private string updateContent = "检查更新";
        public string UpdateContent
        {
            get { return updateContent; }
            set
            {
                if (string.Equals(updateContent, value))
                {
                    return;
                }
                updateContent = value;
                OnPropertyChanged(nameof(UpdateContent));
            }
        }

        /// <summary>
        /// Copied from NewVersion in LoadedUserControl. CheckUpdate later updates NewVersion but
        /// not this property.
        /// </summary>
        private string showVersion;
        public string ShowVersion
        {
            get { return showVersion; }
            set
            {
                if (string.Equals(showVersion, value))
                {
                    return;
                }
                showVersion = value;
                OnPropertyChanged(nameof(ShowVersion));
            }
        }

        /// <summary>
        /// Initialised from UpdateManager.GetVersion when the instance is created. CheckUpdate
        /// replaces it with the offered version when an update is found.
        /// </summary>
        private string newVersion = UpdateManager.GetVersion();

        public string NewVersion
        {
            get { return newVersion; }
            set
            {
                if (string.Equals(newVersion, value))
                {
                    return;
                }
                newVersion = value;
                OnPropertyChanged(nameof(NewVersion));
            }
        }

        /// <summary>
        /// Seconds left in the first countdown. GetCodeTimeValue shows and then decrements the
        /// value, and resets it to 60 when it reaches zero.
        /// </summary>
        private int timerCodeValue1 = 60;
        public int TimerCodeValue1
        {
            get { return timerCodeValue1; }
            set
            {
                if (timerCodeValue1 == value)
                {
                    return;
                }
                timerCodeValue1 = value;
                OnPropertyChanged(nameof(TimerCodeValue1));
            }
        }

        private int timerCodeValue2 = 60;
        public int TimerCodeValue2
        {
            get { return timerCodeValue2; }
            set
            {
                if (timerCodeValue2 == value)
                {
                    return;
                }
                timerCodeValue2 = value;
                OnPropertyChanged(nameof(TimerCodeValue2));
            }
        }

        /// <summary>
        /// Caption of the first send-code button. While the countdown runs it carries the remaining
        /// count in parentheses.
        /// </summary>
        private string description1 = "获取验证码";

        public string Description1
        {
            get { return description1; }
            set
            {
                if (string.Equals(description1, value))
                {
                    return;
                }
                description1 = value;
                OnPropertyChanged(nameof(Description1));
            }
        }

        private string description2 = "获取验证码";
        public string Description2
        {
            get { return description2; }
            set
            {
                if (string.Equals(description2, value))
                {
                    return;
                }
                description2 = value;
                OnPropertyChanged(nameof(Description2));
            }
        }

        /// <summary>
        /// The sliding-check dialog. A new one is made by each ShowSlidingView call and closed
        /// first thing in closeWindow, so closeWindow needs ShowSlidingView to have run before it.
        /// </summary>
        private SlidingWebBrowser slidingWebBrowser;

        /// <summary>
        /// Page address built by ShowSlidingView from AppSettings.Teacher, the phone number and the
        /// send type.
        /// </summary>
        private string webAddress;

        public string WebAddress
        {
            get { return webAddress; }
            set
            {
                if (string.Equals(webAddress, value))
                {
                    return;
                }
                webAddress = value;
                OnPropertyChanged(nameof(WebAddress));
            }
        }

        /// <summary>
        /// Static, assigned only in LoadedUserControl from the MainWindow element named "Snackbar".
        /// ShowSnackBarMessage dereferences it inside the dispatcher callback.
        /// </summary>
        static MaterialDesignThemes.Wpf.Snackbar SnackbarFuzi;

        /// <summary>
        /// Static, assigned in LoadedUserControl from the element named "introduce".
        /// </summary>
        static RichTextBox richTextBox;

        private bool isProtraitBtnEnabled = true;

        public bool IsProtraitBtnEnabled
        {
            get { return isProtraitBtnEnabled; }
            set
            {
                if (isProtraitBtnEnabled == value)
                {
                    return;
                }

                isProtraitBtnEnabled = value;
                OnPropertyChanged(nameof(IsProtraitBtnEnabled));
            }
        }

        private bool isNickNameBtnEnabled = true;

        public bool IsNickNameBtnEnabled
        {
            get { return isNickNameBtnEnabled; }
            set
            {
                if (isNickNameBtnEnabled == value)
                {
                    return;
                }
                isNickNameBtnEnabled = value;
                OnPropertyChanged(nameof(IsNickNameBtnEnabled));
            }
        }

        private bool isGenderBtnEnabled = true;


        public bool IsGenderBtnEnabled
        {
            get { return isGenderBtnEnabled; }
            set
            {
                if (isGenderBtnEnabled == value)
                {
                    return;
                }
                isGenderBtnEnabled = value;
                OnPropertyChanged(nameof(IsGenderBtnEnabled));
            }
        }
        
        private bool isNameEnabled = true;

        public bool IsNameEnabled
        {
            get { return isNameEnabled; }
            set
            {
                if (isNameEnabled == value)
                {
                    return;
                }

                isNameEnabled = value;
                OnPropertyChanged(nameof(IsNameEnabled));
            }
        }

        private bool isBreifBtnEnabled = true;

        public bool IsBreifBtnEnabled
        {
            get { return isBreifBtnEnabled; }
            set
            {
                if (isBreifBtnEnabled == value)
                {
                    return;
                }

                isBreifBtnEnabled = value;
                OnPropertyChanged(nameof(IsBreifBtnEnabled));
            }
        }
       

        /// <summary>
        /// Set by AccountSafe to CHANGE_PASSWORD or CHANGE_CELLPHONE. It is read by the pop3
        /// captcha check, by ModifyPhoneOrPassword and by closeWindow's SMS request.
        /// </summary>
        private CaptchaType captchaScene;
        /// <summary>
        /// Extension of the chosen avatar file without its dot. For example, "photo.png" gives
        /// ".png", which becomes "png".
        /// </summary>
        private string filterName;
        private DispatcherTimer timerCode1;
        private DispatcherTimer timerCode2;

        /// <summary>
        /// Order matters. InitSchools creates the six area collections before GetArea's
        /// continuation fills them. GetArea is async void, so the constructor continues at its
        /// first await. The tick lambdas read the timerCode1 and timerCode2 fields when they run,
        /// after these assignments, which is why the identity test in GetCodeTimeValue can match
        /// even though the fields are still null when they are passed here.
        /// </summary>
        public PersonalCenterViewModel()
        {
            personalCenterViewModel = this;
            InitCommand();
            InitSchools();
            GetArea();
            timerCode1 = TimeClockFunction.DispatcherTimeFunc(timerCode1, 1, () => GetCodeTimeValue(timerCode1));
            timerCode2 = TimeClockFunction.DispatcherTimeFunc(timerCode2, 1, () => GetCodeTimeValue(timerCode2));
        }

        /// <summary>
        /// One tick of either countdown. The post-decrement shows the value before it drops:
        /// starting at 60 the captions read (60), (59) … (1), and the next tick, at 0, stops the
        /// timer, restores 60 and the plain caption. That is 61 ticks from start to reset.
        /// </summary>
        private void GetCodeTimeValue(DispatcherTimer timerCode)
        {
            if(timerCode == timerCode1)
            {
                if (TimerCodeValue1 > 0)
                {
                    Description1 = "获取验证码"+ string.Format("({0})", TimerCodeValue1--);
                }
                else
                {
                    timerCode.Stop();
                    TimerCodeValue1 = 60;
                    Description1 = "获取验证码";
                }
            }
            else if(timerCode == timerCode2)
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
        /// Binds every command to its handler. UpdateCommand calls UpdateManager.Start directly,
        /// and the protocol commands open fixed agreement pages.
        /// </summary>
        void InitCommand()
        {
            ExitCurrentUserCommand = new DelegateCommand(ExitCurrentUser);
            LoadedPersonalCommand = new DelegateCommand<UserControl>(LoadedUserControl);
            SelectedProtofileCommand = new DelegateCommand<RadioButton>(SelectedProtofile);
            SureBaseCommand = new DelegateCommand<Popup>(SureBase);
            ProvinceSelectionChangedCommand = new DelegateCommand(ProvinceSelectionChanged);
            LevelCitySelectionChangedCommand= new DelegateCommand(LevelCitySelectionChanged);
            CountryCitySelectionChangedCommand = new DelegateCommand(CountryCitySelectionChanged);
            IntroduceTeacherCommand = new DelegateCommand<RichTextBox>(IntroduceTeacher);
            AccountSafeCommand = new DelegateCommand<ToggleButton>(AccountSafe);
            LastStepCommand = new DelegateCommand<Popup>(LastStep);
            SendCaptchaCommand = new DelegateCommand<ToggleButton>(SendCaptcha);
            SendCaptchaByNewPhoneCommand = new DelegateCommand<ToggleButton>(SendCaptchaByNewPhone);
            ClearCacheCommand = new DelegateCommand(ClearCache);
            OpenDirectoryCommand = new DelegateCommand(OpenDirectory);
            ModifyDirectoryCommand = new DelegateCommand(ModifyDirectory);
            CheckUpdateCommand = new DelegateCommand(CheckUpdate);
            UpdateCommand = new DelegateCommand(UpdateManager.Start);
            UserProtocolHyperlinkCommand = new DelegateCommand(UserProtocolHyperlink);
            TeacherProtocolHyperlinkCommand = new DelegateCommand(TeacherProtocolHyperlink);
            OpenedPopupCommand = new DelegateCommand<Popup>(OpenedPopup);
            ClosePopupCommand = new DelegateCommand<Popup>(ClosePopup);
            SlidingLoadedCommand = new DelegateCommand<ChromiumWebBrowser>(SlidingBrowserLoaded);
        }

        private void SlidingBrowserLoaded(ChromiumWebBrowser chrome)
        {

        }

        /// <summary>
        /// The first open window implementing IPreventable blocks logout. Its Reason is shown in a
        /// toast with 2048 passed as the second argument, and IsExit stays false. With no such
        /// window, IsExit becomes true for the view to act on.
        /// </summary>
        void ExitCurrentUser()
        {
            IPreventable preventable = Application.Current.Windows.OfType<IPreventable>().FirstOrDefault();
            if (preventable is null)
            {
                IsExit = true;
            }
            else
            {
                IsExit = false;
                Toast.Show(preventable.Reason, 2048);
            }
        }

        /// <summary>
        /// The control must be hosted in a MainWindow, because the cast result is used at once to
        /// find the snackbar. The cache size and version shown are read each time the control
        /// loads.
        /// </summary>
        void LoadedUserControl(UserControl ctl)
        {
            SnackbarFuzi = (Window.GetWindow(ctl) as MainWindow).FindName("Snackbar") as MaterialDesignThemes.Wpf.Snackbar;
            richTextBox = ctl.FindName("introduce") as RichTextBox;
            ShowCache = CefSharpLoader.GetCacheSize();
            ShowVersion = NewVersion;
        }

        /// <summary>
        /// A single-image picker. Cancelling leaves LocalProtofile and filterName unchanged.
        /// </summary>
        private void SelectedProtofile(RadioButton obj)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "图片|*.jpg;*.jpeg;*.png;*.bmp;",
                Multiselect = false
            };

            if (openFileDialog.ShowDialog() == true)
            {
                LocalProtofile = openFileDialog.FileName;
                // The dialog filter lists only files with one of the image extensions, so there is
                // a leading dot to strip.
                filterName = Path.GetExtension(LocalProtofile).Remove(0, 1);
            }
        }

        /// <summary>
        /// Queued through the application dispatcher, so callers on worker threads, such as
        /// continuations after ConfigureAwait(false), can use it. Each message shows for three
        /// seconds and is never treated as a duplicate of an earlier one.
        /// </summary>
        private static void ShowSnackBarMessage(string wrongInfo)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                SnackbarFuzi.MessageQueue.Enqueue(wrongInfo, null, null, null, false, true, TimeSpan.FromSeconds(3));
            }));
        }

        /// <summary>
        /// Confirm handler shared by every popup. The branches are separate ifs matched on
        /// pop.Name. Any early return leaves the popup open with the user's input. Falling through
        /// to the end closes the popup on the UI thread. As an async void method, an exception
        /// escaping an await here is not returned to the caller.
        /// </summary>
        async void SureBase(Popup pop)
        {
            // Confirming logout restarts the application through ReLogin.
            if (pop.Name == "exitPopup")
            {
                ReLogin();
            }
            if (pop.Name == "HeadProtraitPopup")
            {
                if (!File.Exists(LocalProtofile))
                {
                    ShowSnackBarMessage("请选择图片文件");
                    return;
                }

                // Size in MiB. A file of 10,485,760 bytes gives exactly 10.0 and is refused, while
                // one byte less passes.
                if (((double)(new FileInfo(LocalProtofile).Length) / 1024 / 1024) >= 10)
                {
                    ShowSnackBarMessage("上传头像大小不得大于 10 M");
                    return;
                }
                try
                {
                    IsProtraitBtnEnabled = false;
                    // ConfigureAwait(true) resumes on the UI thread, which is needed because the
                    // next step calls Window.GetWindow on a UI element.
                    var headImage = await AvatarManager.UploadAsync(LocalProtofile).ConfigureAwait(true);
                    if (headImage is not null)
                    {
                        (Window.GetWindow(SnackbarFuzi) as MainWindow).ShowLocalProtofile = headImage;
                        ShowLocalProtofile = headImage;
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
            }

            if (pop.Name == "NickNamePopup")
            {
                if(string.IsNullOrWhiteSpace(NickName))
                {
                    ShowSnackBarMessage("昵称不能为空");
                    return;
                }

                IsNickNameBtnEnabled = false;
                // ConfigureAwait(false) lets the continuation run off the UI thread. This is one
                // reason ShowSnackBarMessage and the final popup close go through the dispatcher.
                var requestResult = await App.Gateway.PostAsync<object>(URLs.User.SetNickName, new { nickName = NickName }).ConfigureAwait(false);
                if (requestResult.IsSuccess)
                {
                    ShowNickName = NickName;
                }
                else
                {
                    ShowSnackBarMessage(requestResult.Message);
                }

                IsNickNameBtnEnabled = true;
            }

            if (pop.Name == "GenderPopup")
            {
                // If neither radio is checked, Gender keeps its previous value and that value is
                // posted again.
                if (IsMaleChecked)
                {
                    Gender = "MALE";
                }
                else if (IsFemaleChecked)
                {
                    Gender = "FEMALE";
                }

                // The flag is restored after the request whether the server accepts or rejects the
                // value.
                IsGenderBtnEnabled = false;
                var requestResult = await App.Gateway.PostAsync<object>(URLs.User.SetGender, new { gender = Gender }).ConfigureAwait(false);
                if (requestResult.IsSuccess)
                {
                    if (Gender == "MALE")
                    {
                        ShowGender = "男";
                    }
                    else if (Gender == "FEMALE")
                    {
                        ShowGender = "女";
                    }
                }
                else
                {
                    ShowSnackBarMessage(requestResult.Message);
                }

                IsGenderBtnEnabled = true;
            }


            if (pop.Name == "ReallyNamePopup")
            {
                if (string.IsNullOrWhiteSpace(ReallyName))
                {
                    ShowSnackBarMessage("姓名不能为空");
                    return;
                }

                IsNameEnabled = false;
                // No ConfigureAwait, so the continuation resumes on the captured UI context, as
                // with ConfigureAwait(true).
                var responseResult = await App.Gateway.PostAsync<object>(URLs.User.SetReallyName, new { reallyName = ReallyName });
                if (responseResult.IsSuccess)
                {
                    ShowReallyName = ReallyName;
                }
                else
                {
                    ShowSnackBarMessage(responseResult.Message);
                }

                IsNameEnabled = true;
            }

            // Entering verification resets both countdowns to 60 and idle captions, so a new
            // attempt never inherits a running timer. pop1 itself is then closed at the end.
            if (pop.Name == "pop1")
            {
                TimerCodeValue1 = 60;
                timerCode1.Stop();
                Description1 = "获取验证码";
                TimerCodeValue2 = 60;
                timerCode2.Stop();
                Description2 = "获取验证码";
                if (IsPwdChecked == false)
                {
                    IsPop3Open = true;
                }
                else if (IsPwdChecked == true)
                {
                    IsPop2Open = true;
                }
            }

            if (pop.Name == "pop2")
            {
                if (string.IsNullOrWhiteSpace(OldPassword))
                {
                    PasswordWrongInfo = "密码不能为空";
                    ShowSnackBarMessage(PasswordWrongInfo);
                    return;
                }
                else if (!StringFormatType.ValidationResult(OldPassword, "^(?![^\\d]+$)(?![^a-zA-Z]+$)[^\\u4e00-\\u9fa5\\s]+$",
                        8))
                {
                    PasswordWrongInfo = "密码错误";
                    ShowSnackBarMessage(PasswordWrongInfo);
                    return;
                }
                // Only a server-accepted password moves the flow on, by setting PasswordModify or
                // PhoneModify according to captchaScene.
                var requestResult = await  App.Gateway.PostAsync<object>(URLs.SSO.VerifyPassword, new { verifyPassword = OldPassword }).ConfigureAwait(true);

                if (requestResult.IsSuccess)
                {
                    ModifyPhoneOrPassword();
                }
                else
                {
                    ShowSnackBarMessage(requestResult.Message);
                    return;
                }
            }

            if (pop.Name == "pop3")
            {
                
                // The code is checked against ReallyPhoneNumber under the current scene. A
                // rejection keeps pop3 open for another try.
                var responseResult = await App.Gateway.PostAsync<object>(URLs.SSO.CheckCaptcha, new { cellphone = ReallyPhoneNumber,captchaScene =  captchaScene.ToString(), captcha = VerificationCode ?? string.Empty }).ConfigureAwait(true);
                if (responseResult.IsSuccess)
                {
                    ModifyPhoneOrPassword();
                }
                else
                {
                    ShowSnackBarMessage(responseResult.Message);
                    return;
                }
            }

            if (pop.Name == "AlterPasswordPopup")
            {

                if (string.IsNullOrWhiteSpace(NewPassword1) || string.IsNullOrWhiteSpace(NewPassword2))
                {
                    PasswordWrongInfo = "密码不能为空";
                    ShowSnackBarMessage(PasswordWrongInfo);
                    return;
                }
                if(!StringFormatType.ValidationResult(NewPassword1, "^(?![^\\d]+$)(?![^a-zA-Z]+$)[^\\u4e00-\\u9fa5\\s]+$", 8))
                {
                    PasswordWrongInfo = "密码 8~20 个字符，且需包括字母和数字";
                    ShowSnackBarMessage(PasswordWrongInfo);
                    return;
                }
                if(!NewPassword1.Equals(NewPassword2,StringComparison.Ordinal))
                {
                    PasswordWrongInfo = "两次密码输入不一致";
                    ShowSnackBarMessage(PasswordWrongInfo);
                    return;
                }
                // On success the user is told to log in again and ReLogin runs.
                var responseResult = await App.Gateway.PostAsync<object>(URLs.SSO.ChangePassword, new { newPassword = NewPassword1, category = ValidationType.PASSWORD.ToString() }).ConfigureAwait(true);
                if (responseResult.IsSuccess)
                {
                    MessageDialog.Show("修改成功，需重新登录");
                    ReLogin();
                }
                else
                {
                    ShowSnackBarMessage(responseResult.Message);
                    return;
                }
            }
            
            if (pop.Name == "BindingPhonePopup")
            {
                var responseResult = await App.Gateway.PostAsync<object>(URLs.User.ChangePhone, new { newPhone = NewPhoneNumber, verificationCode = Code2 ,category = ValidationType.CELLPHONE.ToString() }).ConfigureAwait(true);
                if (responseResult.IsSuccess)
                {
                    ReallyPhoneNumber = NewPhoneNumber;
                    // Masks four middle digits. For example, 13812345678 minus four characters
                    // from index 3 gives 1385678, and inserting "****" at index 3 gives
                    // 138****5678.
                    ShowNewPhoneNumber = ReallyPhoneNumber.Remove(3, 4).Insert(3, "****");
                    MessageDialog.Show("修改成功，需重新登录");
                    ReLogin();
                }
                else
                {
                    ShowSnackBarMessage(responseResult.Message);
                    return;
                }
            }

            if (pop.Name == "AreaPopup")
            {
                // The three selected ids are joined with commas. For example, ids 10, 20 and 30
                // are sent as "10,20,30".
                var responseResult = await App.Gateway.PostAsync<object>(URLs.User.SetArea, new { teacherAreaCode = $"{SelectedProvinceId},{SelectedLevelCityId},{SelectedCountryCityId}" }).ConfigureAwait(true);
                if (responseResult.IsSuccess)
                {
                    // Checked after the server call. If any index is negative, the local area
                    // fields and ShowArea stay as they were and the popup stays open, even though
                    // the request succeeded.
                    if(SelectedProvinceIndex<0||SelectedLevelCityIndex<0||SelectedCountryCityIndex<0)
                    {
                        return;
                    }
                    // The names are taken from the display lists at the selected indexes, which
                    // line up with the id lists used for the request.
                    UserInfo.TeacherProvince = Provinces[SelectedProvinceIndex];
                    UserInfo.TeacherCity = LevelCities[SelectedLevelCityIndex];
                    UserInfo.TeacherTown = CountryCities[SelectedCountryCityIndex];
                    ShowArea = Provinces[SelectedProvinceIndex] + MainWindow.CheckAreaName(LevelCities[SelectedLevelCityIndex], CountryCities[SelectedCountryCityIndex]);
                }
                else
                {
                    ShowSnackBarMessage(responseResult.Message);
                    return;
                }
            }

            // DispatcherOperation is awaitable. Closing through the dispatcher is needed because
            // earlier branches may resume off the UI thread.
            await Application.Current.Dispatcher.BeginInvoke(new Action(() => pop.IsOpen = false));
        }

        /// <summary>
        /// Sets only the flag matching the current captchaScene. Any other scene leaves both flags
        /// unchanged.
        /// </summary>
        private void ModifyPhoneOrPassword()
        {
            if (captchaScene == CaptchaType.CHANGE_PASSWORD)
            {
                PasswordModify = true;
            }
            else if(captchaScene == CaptchaType.CHANGE_CELLPHONE)
            {
                PhoneModify = true;
            }
        }

        #region 弹出框相关逻辑处理
        /// <summary>
        /// Copies committed values into each popup's edit buffer when it opens, so a cancelled edit
        /// never reaches the Show* properties.
        /// </summary>
        private void OpenedPopup(Popup pop)
        {
            if(pop.Name == "HeadProtraitPopup")
            {
                LocalProtofile = ShowLocalProtofile;
            }

            if (pop.Name == "NickNamePopup")
            {
                NickName = ShowNickName;
            }

            if (pop.Name == "GenderPopup")
            {
                if (ShowGender == "男")
                {
                    IsMaleChecked = true;
                }
                else if (ShowGender == "女")
                {
                    IsFemaleChecked = true;
                }
            }

            if (pop.Name == "AreaPopup")
            {
                // IndexOf gives -1 when the stored province is not in the list. In that case the
                // city and county selections and lists are cleared. This setter only raises
                // PropertyChanged, and cities load through ProvinceSelectionChanged.
                SelectedProvinceIndex = Provinces.IndexOf(UserInfo.TeacherProvince);
                if(SelectedProvinceIndex<0)
                {
                    SelectedLevelCityIndex = -1;
                    LevelCities.Clear();
                    CountryCities.Clear();
                    SelectedCountryCityIndex = -1;
                }
            }
        }

        /// <summary>
        /// Province step of the cascade. It starts the city fetch, which in turn picks a city and
        /// fetches its counties. Because GetLevelCityes returns at its first await,
        /// SelectedProvinceId is set before the city list arrives.
        /// </summary>
        void ProvinceSelectionChanged()
        {
            if (provincesId.Count > 0 && SelectedProvinceIndex > -1)
            {
                GetLevelCityes(provincesId[SelectedProvinceIndex]);
                SelectedProvinceId = provincesId[SelectedProvinceIndex];

            }
        }

        /// <summary>
        /// The same step one level down. The guard skips cleared lists and an index of -1.
        /// </summary>
        void LevelCitySelectionChanged()
        {
            if (levelCitiesId.Count > 0 && SelectedLevelCityIndex > -1)
            {
                GetCountryCities(levelCitiesId[SelectedLevelCityIndex]);
                SelectedLevelCityId = levelCitiesId[SelectedLevelCityIndex];
            }
        }

        /// <summary>
        /// Last level. It only records the county id used by the AreaPopup request.
        /// </summary>
        void CountryCitySelectionChanged()
        {
            if (countryCitiesId.Count > 0 && SelectedCountryCityIndex > -1)
            {
                SelectedCountryCityId = countryCitiesId[SelectedCountryCityIndex];
            }
        }
        #endregion

        #region 更多设置的下的一系列方法
        /// <summary>
        /// 清楚缓存
        /// </summary>
        void ClearCache()
        {
            // The size is read again after cleaning so the displayed value reflects what remains.
            CefSharpLoader.CleanCache();
            ShowCache = CefSharpLoader.GetCacheSize();
        }

        /// <summary>
        /// 打开所在下载目录
        /// </summary>
        void OpenDirectory()
        {
            // Opens Explorer on the folder stored in the Downloads setting.
            Shell.Execute("explorer", Settings.Default.Downloads, false);
        }

        /// <summary>
        /// 修改文件目录
        /// </summary>
        void ModifyDirectory()
        {
            // The dialog starts at the current Downloads folder. Only OK saves the new path, and
            // using var disposes the dialog when the method ends.
            using var fbd = new System.Windows.Forms.FolderBrowserDialog
            {
                SelectedPath = Settings.Default.Downloads,
            };
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Settings.Default.Downloads = fbd.SelectedPath;
                Settings.Default.Save(new[] { "Downloads" });
            }
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        async void CheckUpdate()
        {
            // Outcomes: null means the check failed and the default caption and a retry message
            // are shown; IsEmpty means no update; otherwise a true result from
            // UpdateManager.IsLatest marks a new version and stores its number, and a false one
            // shows the "latest" caption.
            var version = await UpdateManager.GetVersionInfoAsync().ConfigureAwait(true);
            if (version != null)
            {
                if (version.IsEmpty)
                {
                    UpdateContent = "已为最新版";
                    HasNewVersion = false;
                }
                else
                {
                    if (UpdateManager.IsLatest(version))
                    {
                        HasNewVersion = true;
                        NewVersion = version.Version;
                    }
                    else
                    {
                        UpdateContent = "已为最新版";
                        HasNewVersion = false;
                    }
                }
            }
            else
            {
                UpdateContent = "检查更新";
                ShowSnackBarMessage("网络异常，请重试");
            }
        }

        /// <summary>
        /// 打开用户协议
        /// </summary>
        void UserProtocolHyperlink()
        {
            // Opens the user agreement page through Explorer.
            Shell.Execute("explorer", "https://www.vendor.example/userAgreement.html", false);
        }

        /// <summary>
        /// 打开讲师协议
        /// </summary>
        void TeacherProtocolHyperlink()
        {
            // Opens the lecturer agreement page through Explorer.
            Shell.Execute("explorer", "https://www.vendor.example/lecturerAgreement.html", false);
        }
        #endregion

        #region 修改手机号和密码的逻辑
        /// <summary>
        /// Starts a change flow and clears the shared verification buffers. "safe1" prepares a
        /// password change and "safe2" a phone change. Any other name keeps the previous scene and
        /// title.
        /// </summary>
        private void AccountSafe(ToggleButton tog)
        {
            StartModify = true;
            OldPassword = string.Empty;
            VerificationCode = string.Empty;
            if (tog.Name == "safe1")
            {
                NewPassword1 = string.Empty;
                NewPassword2 = string.Empty;
                captchaScene = CaptchaType.CHANGE_PASSWORD;
                Title = "修改密码";
            }
            else if (tog.Name == "safe2")
            {
                Code2 = string.Empty;
                NewPhoneNumber = string.Empty;
                captchaScene = CaptchaType.CHANGE_CELLPHONE;
                Title = "更换号码";
            }
        }

        /// <summary>
        /// Returns to the step view by closing the given popup and setting StartModify.
        /// </summary>
        private void LastStep(Popup pop)
        {
            pop.IsOpen = false;
            StartModify = true;
        }

        /// <summary>
        /// Validates the bound number before showing the sliding check. The SMS itself is only
        /// requested later, in closeWindow.
        /// </summary>
        private void SendCaptcha(ToggleButton tog)
        {
            if (!CheckPhoneNumber(ReallyPhoneNumber))
            {
                return;
            }
            ShowSlidingView(SlidingSendType.SEND_SMS,ReallyPhoneNumber);
        }

        /// <summary>
        /// The same as SendCaptcha but for the number typed as the new phone.
        /// </summary>
        private void SendCaptchaByNewPhone(ToggleButton tog)
        {
            if(!CheckPhoneNumber(NewPhoneNumber))
            {
                return;
            }

            ShowSlidingView(SlidingSendType.SEND_SMS,NewPhoneNumber);
        }

        /// <summary>
        /// Blank input and input failing the pattern each queue their own message and return false.
        /// The pattern is 1, then a digit from 3 to 9, then nine digits; for example, 13912345678
        /// matches.
        /// </summary>
        private static bool CheckPhoneNumber(string phone)
        {
            if (string.IsNullOrWhiteSpace(phone))
            {
                ShowSnackBarMessage("手机号不能为空");
                return false;
            }
            if (!StringFormatType.ValidationResult(phone, "1[3-9]\\d{9}", 11))
            {
                ShowSnackBarMessage("无效的手机号");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the check page address from the number and send type, then shows the dialog
        /// modally. Its Owner ends up as the last MainWindow found among the open windows.
        /// </summary>
        private void ShowSlidingView(SlidingSendType sendType, string cellphone)
        {
            WebAddress = $"{AppSettings.Teacher}/checkpageH5.html#/?cellphone={cellphone}&captchaVerify={sendType}&type=window";
            slidingWebBrowser = new SlidingWebBrowser();
            // 将主窗体设为当前窗体的父窗体
            foreach (System.Windows.Window window in Application.Current.Windows)
            {
                if (window is MainWindow Parent)
                {
                    slidingWebBrowser.Owner = Parent;
                }
            }
            slidingWebBrowser.Topmost = true; // 让顶层窗体一直保持在最前端
            slidingWebBrowser.InitData(WebAddress, this);
            slidingWebBrowser.ShowDialog(); //打开顶层窗体
        }

        /// <summary>
        /// Result handler for the sliding check. A null result only closes the dialog. Otherwise
        /// the object's text is parsed as JSON and its "flag" is read: with {"flag":true} an SMS is
        /// requested and the matching countdown starts, and with false a failure message is shown.
        /// </summary>
        public async void closeWindow(object obj)
        {
            slidingWebBrowser.Close();
            if (obj == null)return;

            if ((JsonConvert.DeserializeObject(obj?.ToString()) as JObject).Value<bool>("flag"))
            {
                if (IsPop3Open)
                {
                    var loginParam = new
                    {
                        cellphone = ReallyPhoneNumber,
                        captchaScene = captchaScene.ToString(),
                    };
                    // Sent to the bound number under the current scene. The first countdown starts
                    // only when the server accepts the request.
                    var responseResult = await App.Gateway.PostAsync<object>(URLs.SSO.SendCaptcha, loginParam).ConfigureAwait(true);
                    if (responseResult.IsSuccess)
                    {
                        timerCode1.Start();
                    }
                    else
                    {
                        ShowSnackBarMessage(responseResult.Message);
                    }
                }
                else if (PhoneModify)//假设弹窗窗体是为修改手机号
                {
                    // Sent to the new number under BIND_CELLPHONE, with the second countdown.
                    var loginParam = new
                    {
                        cellphone = NewPhoneNumber,
                        captchaScene = CaptchaType.BIND_CELLPHONE.ToString(),
                    };
                    var responseResult = await App.Gateway.PostAsync<object>(URLs.SSO.SendCaptcha, loginParam).ConfigureAwait(true);
                    if (responseResult.IsSuccess)
                    {
                        timerCode2.Start();
                    }
                    else
                    {
                        ShowSnackBarMessage(responseResult.Message);
                    }
                }
            }
            else
            {
                ShowSnackBarMessage("获取失败");
            }
        }

        /// <summary>
        /// Auto-login is turned off and saved before the restart, so the next start asks for
        /// credentials again.
        /// </summary>
        private static void ReLogin()
        {
            Settings.Default.IsAutoLogin = false;
            Settings.Default.Save(new[] { "IsAutoLogin" });
            TrayIt.Hide();
            SingletonManager.Restart(0, null);
        }
        #endregion

        #region 更新教师信息

        /// <summary>
        /// Posts the brief and, on success, writes it to UserInfo, the edit buffer and the
        /// displayed copy. The chained assignment runs right to left. The button flag is restored
        /// on either outcome.
        /// </summary>
        private async void IntroduceTeacher(RichTextBox richTextBox)
        {
            // The brief is the box's whole text, without the closing paragraph break.
            var brief = new System.Windows.Documents.TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Text.Trim();
            IsBreifBtnEnabled = false;
            var requestResult = await App.Gateway.PostAsync<object>(URLs.User.SetTeacherInfo, new { brief }).ConfigureAwait(true);
            if (requestResult.IsSuccess)
            {
                UserInfo.TeacherIntroduce = TeacherInformation = ShowTeacherInformation = brief;
            }
            else
            {
                ShowSnackBarMessage(requestResult.Message);
            }

            IsBreifBtnEnabled = true;
        }
        #endregion

        /// <summary>
        /// Closes without validation. Leftover edits stay in the buffers until OpenedPopup
        /// overwrites them.
        /// </summary>
        private void ClosePopup(Popup pop)
        {
            pop.IsOpen = false;
        }
        #region 选择省市区对应的成员

        /// <summary>
        /// In the three selection indexes, -1 means no selection. Each index addresses both a
        /// display list and its id list.
        /// </summary>
        private int selectedProvinceIndex = -1;

        public int SelectedProvinceIndex
        {
            get { return selectedProvinceIndex; }
            set
            {
                if (selectedProvinceIndex == value)
                {
                    return;
                }

                selectedProvinceIndex = value;
                OnPropertyChanged(nameof(SelectedProvinceIndex));
            }
        }
        private int selectedLevelCityIndex = -1;
        public int SelectedLevelCityIndex
        {
            get { return selectedLevelCityIndex; }
            set
            {
                if (selectedLevelCityIndex == value)
                {
                    return;
                }

                selectedLevelCityIndex = value;
                OnPropertyChanged(nameof(SelectedLevelCityIndex));
            }
        }
        private int selectedCountryCityIndex = -1;
        public int SelectedCountryCityIndex
        {
            get
            {
                return selectedCountryCityIndex;
            }
            set
            {
                if (selectedCountryCityIndex == value)
                {
                    return;
                }

                selectedCountryCityIndex = value;
                OnPropertyChanged(nameof(SelectedCountryCityIndex));
            }
        }

        /// <summary>
        /// The ids chosen in the cascade. The AreaPopup branch sends all three.
        /// </summary>
        private string selectedProvinceId;

        public string SelectedProvinceId
        {
            get { return selectedProvinceId; }
            set
            {
                if (string.Equals(selectedProvinceId, value))
                {
                    return;
                }
                selectedProvinceId = value;
                OnPropertyChanged(nameof(SelectedProvinceId));
            }
        }
        private string selectedLevelCityId;

        public string SelectedLevelCityId
        {
            get { return selectedLevelCityId; }
            set
            {
                if (string.Equals(selectedLevelCityId, value))
                {
                    return;
                }
                selectedLevelCityId = value;
                OnPropertyChanged(nameof(SelectedLevelCityId));
            }
        }
        private string selectedCountryCityId;

        public string SelectedCountryCityId
        {
            get { return selectedCountryCityId; }
            set
            {
                if (string.Equals(selectedCountryCityId, value))
                {
                    return;
                }
                selectedCountryCityId = value;
                OnPropertyChanged(nameof(SelectedCountryCityId));
            }
        }
        /// <summary>
        /// Provinces, LevelCities and CountryCities run parallel to provincesId, levelCitiesId and
        /// countryCitiesId: the name and id at the same index belong to one area.
        /// </summary>
        private ObservableCollection<string> provinces;
        public ObservableCollection<string> Provinces
        {
            get { return provinces; }
            private set
            {
                if (Equals(Provinces, value))
                {
                    return;
                }
                provinces = value;
                OnPropertyChanged(nameof(Provinces));
            }
        }
        private ObservableCollection<string> levelCities;
        public ObservableCollection<string> LevelCities
        {
            get { return levelCities; }
            private set
            {
                if (Equals(LevelCities, value))
                {
                    return;
                }

                levelCities = value;
                OnPropertyChanged(nameof(LevelCities));
            }
        }
        private ObservableCollection<string> countryCities;
        public ObservableCollection<string> CountryCities
        {
            get { return countryCities; }
            private set
            {
                if (Equals(CountryCities, value))
                {
                    return;
                }
                countryCities = value;
                OnPropertyChanged(nameof(CountryCities));
            }
        }

        private ObservableCollection<string> provincesIdList;
        public ObservableCollection<string> provincesId
        {
            get { return provincesIdList; }
            private set
            {
                if (Equals(provincesId, value))
                {
                    return;
                }
                provincesIdList = value;
                OnPropertyChanged(nameof(provincesId));
            }
        }
        private ObservableCollection<string> levelCitiesIdList;
        public ObservableCollection<string> levelCitiesId
        {
            get { return levelCitiesIdList; }
            private set
            {
                if (Equals(levelCitiesId, value))
                {
                    return;
                }

                levelCitiesIdList = value;
                OnPropertyChanged(nameof(levelCitiesId));
            }
        }
        private ObservableCollection<string> countryCitiesIdList;
        public ObservableCollection<string> countryCitiesId
        {
            get { return countryCitiesIdList; }
            private set
            {
                if (Equals(countryCitiesId, value))
                {
                    return;
                }
                countryCitiesIdList = value;
                OnPropertyChanged(nameof(countryCitiesId));
            }
        }

        /// <summary>
        /// 初始化学校信息
        /// </summary>
        private void InitSchools()
        {

            Provinces = new ObservableCollection<string>();
            LevelCities = new ObservableCollection<string>();
            CountryCities = new ObservableCollection<string>();
            provincesId = new ObservableCollection<string>();
            levelCitiesId = new ObservableCollection<string>();
            countryCitiesId = new ObservableCollection<string>();
        }

        /// <summary>
        /// 获取省列表
        /// </summary>
        private async void GetArea()
        {
            // A Data value that is not a JArray, null included, returns silently even when the
            // request failed. The failure message is shown only when Data is an array and
            // IsSuccess is false.
            var requestResult = await App.Gateway.GetAsync<object>(URLs.User.GetProvinces).ConfigureAwait(true);

            if (!(requestResult.Data is JArray data))
            {
                return;
            }

            if (requestResult.IsSuccess)
            {
                // A successful province response replaces the six collections, empty until then.
                InitSchools();
                for (int index = 0; index < data.Count; index++)
                {
                    Provinces.Add(data[index].Value<string>("areaName"));
                    provincesId.Add(data[index].Value<string>("id"));
                }
            }
            else
            {
                ShowSnackBarMessage(requestResult.Message);
            }
        }

        /// <summary>
        /// 获取市列表
        /// </summary>
        private async void GetLevelCityes(string provinceId)
        {
            // Replaces the city lists, then selects the user's stored city, or the first entry
            // when it is absent, and fetches that city's counties.
            var requestResult = await App.Gateway.GetAsync<object>(URLs.User.GetLevelCities + provinceId).ConfigureAwait(true);
            if (requestResult.Data == null)
            {
                return;
            }

            if (!(requestResult.Data is JArray data))
            {
                return;
            }

            if (requestResult.IsSuccess)
            {
                LevelCities.Clear();
                levelCitiesId.Clear();
                for (int index = 0; index < data.Count; index++)
                {
                    LevelCities.Add(data[index].Value<string>("areaName"));
                    levelCitiesId.Add(data[index].Value<string>("id"));

                }
                // This setter only raises PropertyChanged, so SelectedLevelCityId changes only
                // through LevelCitySelectionChanged. For example, a stored city at position 2
                // gives index 2, and an absent one gives 0.
                SelectedLevelCityIndex = LevelCities.IndexOf(UserInfo.TeacherCity) < 0 ? 0 : LevelCities.IndexOf(UserInfo.TeacherCity);
                GetCountryCities(levelCitiesId[SelectedLevelCityIndex]);
            }
            else
            {
                ShowSnackBarMessage(requestResult.Message);
            }
        }

        /// <summary>
        /// 获取区县列表
        /// </summary>
        private async void GetCountryCities(string levelCityId)
        {
            // Uses the same URL prefix as the city query, with the city id appended.
            var requestResult = await App.Gateway.GetAsync<object>(URLs.User.GetLevelCities + levelCityId).ConfigureAwait(true);
            if (requestResult.Data == null)
            {
                return;
            }

            if (!(requestResult.Data is JArray data))
            {
                return;
            }

            if (requestResult.IsSuccess)
            {
                CountryCities.Clear();
                countryCitiesId.Clear();
                for (int index = 0; index < data.Count; index++)
                {
                    CountryCities.Add(data[index].Value<string>("areaName"));
                    countryCitiesId.Add(data[index].Value<string>("id"));
                }

                // Selects the stored county, or the first entry when it is absent.
                // SelectedCountryCityId is set only by CountryCitySelectionChanged.
                SelectedCountryCityIndex = CountryCities.IndexOf(UserInfo.TeacherTown) < 0 ? 0 : CountryCities.IndexOf(UserInfo.TeacherTown);
            }
            else
            {
                ShowSnackBarMessage(requestResult.Message);
            }
        }
        #endregion
    }
}
