/*
 * Runs the student's live-lesson window. It joins the lesson's IM group and turns teacher commands
 * into window state, and it switches the video between an embedded web player fed a CDN address
 * and a TRTC room used while the student is on the mic. Loaded starts IM entry and the server
 * queries without awaiting them, then sets up TRTC and enumerates devices, then polls until IM
 * credentials exist. Commands reach CommandReceived on the UI scheduler and set strategy flags
 * that its closing block folds into IsMuted. The web player is driven only through the script
 * delegate from RegisterExecuteScript, and CloseWindow undoes the entry steps in reverse.
 */
using AlriRa.ComponentModel;
using AlriRa.Live.Messenger;
using AlriRa.Live.Messenger.Grouping;
using AlriRa.Live.Messenger.Messaging;
using AlriRa.Logger;
using AlriRa.Net.Gateways;
using AlriRa.QCloud.TIM;
using AlriRa.Student.Models;
using AlriRa.Student.Models.Lessoning;
using AlriRa.Student.Models.Preparing;
using AlriRa.Student.Net.Http;
using AlriRa.Student.ViewModels.Messaging;
using AlriRa.Student.Views.Lessoning;
using AlriRa.Student.Views.Preparing;
using AlriRa.Windows;
using AlriRa.Windows.Controls;
using AlriRa.Windows.Input;
using ManageLiteAV;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using LiveMember = AlriRa.Live.Messenger.Grouping.LiveMember;
using Log = AlriRa.Logger.Log<AlriRa.Logger.Default>;
using TRTCTranscodingConfig = ManageLiteAV.TRTCTranscodingConfig;

namespace AlriRa.Student.ViewModels.Lessoning
{
    /// <summary>
    /// 直播窗口视图模型
    /// </summary>
    public class LiveWindowViewModel : ViewModelBase, ITRTCCloudCallback
    {
        /// <summary>
        /// Cast from the window passed to Loaded and null before that. CommandReceived,
        /// ShowMessage, CloseLive and AddCustomVideoView all read it; ShowTip is the only one here
        /// that checks it for null.
        /// </summary>
        private LiveWindow LiveWindow;

        /// <summary>
        /// Script runner for the embedded web player, supplied by RegisterExecuteScript. Every call
        /// site uses ?.Invoke, so until a delegate is registered the window.load, window.reload and
        /// window.destroy calls are skipped without error.
        /// </summary>
        private Action<string> executeScriptAsync;

        /// <summary>
        /// Seconds the lesson has been live. QueryLiveTime seeds it from the server's creation and
        /// current times, and each LivedispatcherTimer tick adds one and formats it into
        /// CurrentTime.
        /// </summary>
        private int LiveTime;
        /// <summary>
        /// SDK instance taken from DataManager in InitData, which also gets DeviceManager from it
        /// and registers this object as its callback. Both stay null until InitData runs, so device
        /// and speed-test code must come after it.
        /// </summary>
        private ITRTCCloud TRTCCloud;
        private ITXDeviceManager DeviceManager;


        /// <summary>
        /// Remote mic-partner view; AddCustomVideoView replaces it each time it runs, and
        /// SwitchToTRTC and Uninit dispose it.
        /// </summary>
        private TXLiteAVVideoView videoView;//远端连麦对象
        /// <summary>
        /// Local camera view built by AddCameraVideoView when the camera is opened.
        /// </summary>
        private TXLiteAVVideoView cameraView;//本地视频对象

        /// <summary>
        /// Answer card dialog opened on the start-answer command and kept so the end-answer command
        /// can close it.
        /// </summary>
        private AnswerCardWindow cardWindow;

        /// <summary>
        /// Speaking-interval countdown, created lazily by StartIntervalTimer and restarted after
        /// each sent message while IsIntervalStrategy is on.
        /// </summary>
        private DispatcherTimer IntervalDispatcherTimer;//发言钟
        /// <summary>
        /// Countdown that keeps a newly entered student muted for EnterRoomTime seconds.
        /// </summary>
        private DispatcherTimer EnterRoomDispatcherTimer;//进入教室定时器
        /// <summary>
        /// One-second timer behind CurrentTime. StartLiveTime creates it only once, and
        /// DeleteLivedispatcherTimer stops it, detaches it and sets it back to null.
        /// </summary>
        private DispatcherTimer LivedispatcherTimer;//直播时长计
        /// <summary>
        /// These four flags record which teacher mute rules are active. The closing block of
        /// CommandReceived combines them into IsMuted, ranking personal mute above mute-all and
        /// both above the two countdowns.
        /// </summary>
        private bool IsEnterRoomStrategy = false;
        private bool IsIntervalStrategy = false;
        private bool IsMuteAllStrategy = false;
        private bool IsMuteStrategy = false;
        /// <summary>
        /// User whose big video stream arrived last in onUserVideoAvailable. Refresh and Expander
        /// check it together with IsShowMic to decide whether the TRTC view, not the CDN player, is
        /// in use.
        /// </summary>
        private string RemoteUserId;//远端连麦对象

        /// <summary>
        /// Set when the teacher removes this student. CloseWindow then skips the server exit
        /// notice.
        /// </summary>
        private bool IsKickOut = false;//直播间被踢出

        /// <summary>
        /// Stream address from GetCDNAddress. Refresh fetches it again while it is null or empty;
        /// otherwise it only asks the page to reload.
        /// </summary>
        private string CDNAddress;//直播云地址

        /// <summary>
        /// Sign-in dialog, kept so the sign-in success command can close it and show the
        /// confirmation toast.
        /// </summary>
        private SigninWindow SigninWindow;
        /// <summary>
        /// Audio file played by the speaker test, resolved against the process working directory
        /// rather than a fixed install path.
        /// </summary>
        private readonly String mTestPath = Environment.CurrentDirectory + "\\Resources\\Audios\\testspeak.mp3";
        /// <summary>
        /// Commands bound by the window; the constructor wires each one to a private handler.
        /// </summary>
        public RelayCommand SignInCommand { get; }
        public RelayCommand HandCommand { get; }
        public RelayCommand RefreshCommand { get; }
        public RelayCommand ExpanderCommand { get; }
        /// <summary>
        /// 打开设备设置
        /// </summary>
        public RelayCommand DeviceSettingCommand { get; }
        /// <summary>
        /// 打开摄像头
        /// </summary>
        public RelayCommand<bool> OpenCameraCommand { get; }

        /// <summary>
        /// 关闭
        /// </summary>
        public RelayCommand CloseCommand { get; }

        /// <summary>
        /// 全屏
        /// </summary>
        public RelayCommand<bool> FullScreenCommand { get; }

        #region 设备调节
        /// <summary>
        /// 静音扬声器
        /// </summary>
        public RelayCommand MuteAudioCommand { get; }

        /// <summary>
        /// 静音麦克风
        /// </summary>
        public RelayCommand MuteMicCommand { get; }

        /// <summary>
        /// 取消静音扬声器
        /// </summary>
        public RelayCommand UnMuteAudioCommand { get; }

        /// <summary>
        /// 取消静音麦克风
        /// </summary>
        public RelayCommand UnMuteMicCommand { get; }

        /// <summary>
        /// 扬声器音量
        /// </summary>
        public RelayCommand AudioVolumeChangeCommand { get; }

        /// <summary>
        /// 麦克风音量
        /// </summary>
        public RelayCommand MicVolumeChangeCommand { get; }

        /// <summary>
        /// 发送聊天信息
        /// </summary>
        public RelayCommand SendMessageCommand { get; }

        /// <summary>
        /// 扬声器测试
        /// </summary>
        public RelayCommand SpeakerTestCommand { get; }

        /// <summary>
        /// 麦克风测试
        /// </summary>
        public RelayCommand MicTestCommand { get; }

        /// <summary>
        /// 确认
        /// </summary>
        public RelayCommand SettingConfirmCommand { get; }

        /// <summary>
        /// 取消连麦
        /// </summary>
        public RelayCommand CancelCallCommand { get; }
        #endregion

        #region 属性
        /// <summary>
        /// 已在其他设备登录
        /// </summary>
        private bool _IsOtherEquipmentLogin;
        /// <summary>
        /// Becomes true only on the forced-offline command with text "window". CloseWindow then
        /// leaves the IM group without quitting it, sends no mic-off command and skips the server
        /// exit notice.
        /// </summary>
        public bool IsOtherEquipmentLogin
        {
            get
            {
                return _IsOtherEquipmentLogin;
            }
            private set
            {
                // Every property setter here returns early on an equal value, so PropertyChanged
                // fires only on a real change.
                if (_IsOtherEquipmentLogin == value)
                    return;
                _IsOtherEquipmentLogin = value;
                this.OnPropertyChanged(nameof(IsOtherEquipmentLogin));
            }
        }

        /// <summary>
        /// 群组解散
        /// </summary>
        private bool _IsIMLossed;
        /// <summary>
        /// Driven by the IM network status. It is true while TIManager reports any settled state
        /// other than Connected and is left as is during Connecting.
        /// </summary>
        public bool IsIMLossed
        {
            get
            {
                return _IsIMLossed;
            }
            set
            {
                if (_IsIMLossed == value)
                    return;
                _IsIMLossed = value;
                this.OnPropertyChanged(nameof(IsIMLossed));
            }
        }

        /// <summary>
        /// 是否关闭直播
        /// </summary>
        private bool _IsCloseLive;
        /// <summary>
        /// Marks that the live is over or being closed. Once it is true, onUserVideoAvailable keeps
        /// the loading overlay hidden and no longer overwrites the tip text.
        /// </summary>
        public bool IsCloseLive
        {
            get
            {
                return _IsCloseLive;
            }
            private set
            {
                if (_IsCloseLive == value)
                    return;
                _IsCloseLive = value;
                this.OnPropertyChanged(nameof(IsCloseLive));
            }
        }

        private string _ExitText;
        /// <summary>
        /// Exit confirmation text. It holds the in-progress wording once the lesson has started
        /// (QueryLiveTime found records, or the start-class command arrived) and the plain wording
        /// otherwise.
        /// </summary>
        public string ExitText
        {
            get
            {
                return _ExitText;
            }
            private set
            {
                if (string.Equals(_ExitText, value, StringComparison.Ordinal))
                    return;
                _ExitText = value;
                this.OnPropertyChanged(nameof(ExitText));
            }
        }

        /// <summary>
        /// 是否展示CDN直播
        /// </summary>
        private bool _IsShowCDN = true;
        /// <summary>
        /// True when the web CDN player should show. SwitchToTRTC and Refresh set it false while
        /// the TRTC mic view takes its place.
        /// </summary>
        public bool IsShowCDN
        {
            get
            {
                return _IsShowCDN;
            }
            private set
            {
                if (_IsShowCDN == value)
                    return;
                _IsShowCDN = value;
                this.OnPropertyChanged(nameof(IsShowCDN));
            }
        }

        /// <summary>
        /// 直播时间
        /// </summary>
        private string _CurrentTime;
        /// <summary>
        /// Elapsed live time as HH:MM:SS. It stays null until the first live timer tick, and
        /// CloseWindow reloads the browser view while it is still empty.
        /// </summary>
        public string CurrentTime
        {
            get
            {
                return _CurrentTime;
            }
            private set
            {
                if (string.Equals(_CurrentTime, value, StringComparison.Ordinal))
                    return;
                _CurrentTime = value;
                this.OnPropertyChanged(nameof(CurrentTime));
            }
        }

        /// <summary>
        /// 直播地址
        /// </summary>
        private string _LiveAddress;
        /// <summary>
        /// Page address for the embedded player, built from AppSettings.Student in Loaded.
        /// </summary>
        public string LiveAddress
        {
            get
            {
                return _LiveAddress;
            }
            private set
            {
                if (string.Equals(_LiveAddress, value, StringComparison.Ordinal))
                    return;
                _LiveAddress = value;
                this.OnPropertyChanged(nameof(LiveAddress));
            }
        }

        /// <summary>
        /// 是否全屏
        /// </summary>
        private bool _IsFullScreen;
        public bool IsFullScreen
        {
            get
            {
                return _IsFullScreen;
            }
            set
            {
                if (_IsFullScreen == value)
                    return;
                _IsFullScreen = value;
                this.OnPropertyChanged(nameof(IsFullScreen));
            }
        }


        private bool _IsLoading = true;
        /// <summary>
        /// Starts true. It is cleared when the CDN address request succeeds, when the credential
        /// loop in Loaded ends, on class end, or when remote video becomes available. It is set
        /// again when remote video stops, unless the live is closed.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _IsLoading;
            }
            private set
            {
                if (_IsLoading == value)
                    return;
                _IsLoading = value;
                this.OnPropertyChanged(nameof(IsLoading));
            }
        }

        /// <summary>
        /// 连麦直播流
        /// </summary>
        private object _LiteAVVideoView;
        /// <summary>
        /// Remote TRTC video element shown in the main container, replaced each time
        /// AddCustomVideoView runs.
        /// </summary>
        public object LiteAVVideoView
        {
            get { return _LiteAVVideoView; }
            private set
            {
                if (Equals(_LiteAVVideoView, value))
                    return;
                _LiteAVVideoView = value;
                this.OnPropertyChanged(nameof(LiteAVVideoView));
            }
        }

        /// <summary>
        /// 摄像头直播流
        /// </summary>
        private object _CameraVideoView;
        /// <summary>
        /// Local camera preview element, fixed at 200 by 200, set by AddCameraVideoView.
        /// </summary>
        public object CameraVideoView
        {
            get { return _CameraVideoView; }
            private set
            {
                if (Equals(_CameraVideoView, value))
                    return;
                _CameraVideoView = value;
                this.OnPropertyChanged(nameof(CameraVideoView));
            }
        }

        /// <summary>
        /// 提示图片
        /// </summary>
        private ImageSource _TipImage = R.Get<BitmapFrame>("直播.提示_准备中");
        /// <summary>
        /// Tip image shown over the player. It starts as the preparing image and is switched for
        /// class end or load failure.
        /// </summary>
        public ImageSource TipImage
        {
            get
            {
                return _TipImage;
            }
            private set
            {
                if (Equals(_TipImage, value))
                    return;
                _TipImage = value;
                this.OnPropertyChanged(nameof(TipImage));
            }
        }
        /// <summary>
        /// 提示文本
        /// </summary>
        private string _TipText = "老师正在准备资料，同学们请稍侯";
        public string TipText
        {
            get
            {
                return _TipText;
            }
            private set
            {
                if (string.Equals(_TipText, value, StringComparison.Ordinal))
                    return;
                _TipText = value;
                this.OnPropertyChanged(nameof(TipText));
            }
        }
        /// <summary>
        /// 是否可以直播
        /// </summary>
        private bool _IsShowLive = true;
        /// <summary>
        /// Refresh sets it false and then true, so bindings see two changes even when the value
        /// ends up unchanged. OnPlayerError sets it false, and WaitRefresh keeps refreshing while
        /// it stays false.
        /// </summary>
        public bool IsShowLive
        {
            get
            {
                return _IsShowLive;
            }
            private set
            {
                if (_IsShowLive == value)
                    return;
                _IsShowLive = value;
                this.OnPropertyChanged(nameof(IsShowLive));
            }
        }
        /// <summary>
        /// 是否已举手
        /// </summary>
        private bool _IsHanded;
        /// <summary>
        /// Hand state. The teacher opening hand-raising clears it, the first StudentHand click sets
        /// it, and a failed hand request resets it to false.
        /// </summary>
        public bool IsHanded
        {
            get
            {
                return _IsHanded;
            }
            set
            {
                if (_IsHanded == value)
                    return;
                _IsHanded = value;
                this.OnPropertyChanged(nameof(IsHanded));
            }
        }

        /// <summary>
        /// 是否展示取消举手
        /// </summary>
        private bool _IsShowHand;
        /// <summary>
        /// True while hand-raising is open and the student is not on the mic; mic invites, mic-off,
        /// cancel-hand and class end clear it.
        /// </summary>
        public bool IsShowHand
        {
            get
            {
                return _IsShowHand;
            }
            set
            {
                if (_IsShowHand == value)
                    return;
                _IsShowHand = value;
                this.OnPropertyChanged(nameof(IsShowHand));
            }
        }

        /// <summary>
        /// 是否已连麦
        /// </summary>
        private bool _IsShowMic;
        /// <summary>
        /// True while the student is on the TRTC mic. CloseWindow sends a mic-off command first
        /// when it is set, and Refresh and Expander use it to pick the TRTC view.
        /// </summary>
        public bool IsShowMic
        {
            get
            {
                return _IsShowMic;
            }
            set
            {
                if (_IsShowMic == value)
                    return;
                _IsShowMic = value;
                this.OnPropertyChanged(nameof(IsShowMic));
            }
        }


        /// <summary>
        /// 聊天内容
        /// </summary>
        private string _MessageTxt;
        public string MessageTxt
        {
            get
            {
                return _MessageTxt;
            }
            set
            {
                if (string.Equals(_MessageTxt, value, StringComparison.Ordinal))
                    return;
                _MessageTxt = value;
                this.OnPropertyChanged(nameof(MessageTxt));
            }
        }

        /// <summary>
        /// 是否麦克风静音
        /// </summary>
        private bool _IsMuteMic;
        public bool IsMuteMic
        {
            get
            {
                return _IsMuteMic;
            }
            set
            {
                if (_IsMuteMic == value)
                    return;
                _IsMuteMic = value;
                this.OnPropertyChanged(nameof(IsMuteMic));
            }
        }

        /// <summary>
        /// 是否扬声器静音
        /// </summary>
        private bool _IsMuteSpeaker;
        public bool IsMuteSpeaker
        {
            get
            {
                return _IsMuteSpeaker;
            }
            set
            {
                if (_IsMuteSpeaker == value)
                    return;
                _IsMuteSpeaker = value;
                this.OnPropertyChanged(nameof(IsMuteSpeaker));
            }
        }

        /// <summary>
        /// 扬声器音量
        /// </summary>
        private uint _SpeakerVolume;
        /// <summary>
        /// Bound speaker volume. onAudioDevicePlayoutVolumeChanged also overwrites it when the
        /// system volume changes, and it reaches the device only through AudioVolumeChangeCommand.
        /// </summary>
        public uint SpeakerVolume
        {
            get
            {
                return _SpeakerVolume;
            }
            set
            {
                if (_SpeakerVolume == value)
                    return;
                _SpeakerVolume = value;
                this.OnPropertyChanged(nameof(SpeakerVolume));
            }
        }

        /// <summary>
        /// 扬声器测试音量
        /// </summary>
        private uint _SpeakerTestVolume;
        /// <summary>
        /// Level meter for the speaker test, fed by onTestSpeakerVolume and reset to 0 when the
        /// test stops.
        /// </summary>
        public uint SpeakerTestVolume
        {
            get
            {
                return _SpeakerTestVolume;
            }
            set
            {
                if (_SpeakerTestVolume == value)
                    return;
                _SpeakerTestVolume = value;
                this.OnPropertyChanged(nameof(SpeakerTestVolume));
            }
        }
        /// <summary>
        /// 麦克风测试音量
        /// </summary>
        private uint _MicTestVolume;
        public uint MicTestVolume
        {
            get
            {
                return _MicTestVolume;
            }
            set
            {
                if (_MicTestVolume == value)
                    return;
                _MicTestVolume = value;
                this.OnPropertyChanged(nameof(MicTestVolume));
            }
        }

        /// <summary>
        /// 麦克风音量
        /// </summary>
        private uint _MicVolume;
        public uint MicVolume
        {
            get
            {
                return _MicVolume;
            }
            set
            {
                if (_MicVolume == value)
                    return;
                _MicVolume = value;
                this.OnPropertyChanged(nameof(MicVolume));
            }
        }


        /// <summary>
        /// 设置弹窗状态
        /// </summary>
        private bool _SettingPopupOpen;
        /// <summary>
        /// Opens the device settings popup. SettingConfirm applies the selected devices only while
        /// it is open.
        /// </summary>
        public bool SettingPopupOpen
        {
            get
            {
                return _SettingPopupOpen;
            }
            set
            {
                if (_SettingPopupOpen == value)
                    return;
                _SettingPopupOpen = value;
                this.OnPropertyChanged(nameof(SettingPopupOpen));
            }
        }

        /// <summary>
        /// 扬声器测试按钮名称
        /// </summary>
        private string _SpeakerBtnName = "测试扬声器";
        /// <summary>
        /// Caption that also holds the speaker test state. The text "停止测试" means a test is running,
        /// and SpeakerTest, SettingConfirm and onTestSpeakerVolume all compare against that exact
        /// literal, so the literals must change together.
        /// </summary>
        public string SpeakerBtnName
        {
            get
            {
                return _SpeakerBtnName;
            }
            set
            {
                if (string.Equals(_SpeakerBtnName, value, StringComparison.Ordinal))
                    return;
                _SpeakerBtnName = value;
                this.OnPropertyChanged(nameof(SpeakerBtnName));
            }
        }

        /// <summary>
        /// 麦克风测试按钮名称
        /// </summary>
        private string _MicBtnName = "测试麦克风";
        /// <summary>
        /// Caption and mic test state, compared against the same literals as the speaker caption by
        /// MicTest, SettingConfirm and onTestMicVolume.
        /// </summary>
        public string MicBtnName
        {
            get
            {
                return _MicBtnName;
            }
            set
            {
                if (string.Equals(_MicBtnName, value, StringComparison.Ordinal))
                    return;
                _MicBtnName = value;
                this.OnPropertyChanged(nameof(MicBtnName));
            }
        }

        private bool _IsSpeakerEnabled = true;
        /// <summary>
        /// Set false when onError or onWarning cannot get a current speaker after re-enumerating.
        /// </summary>
        public bool IsSpeakerEnabled
        {
            get
            {
                return _IsSpeakerEnabled;
            }
            set
            {
                if (_IsSpeakerEnabled == value)
                    return;
                _IsSpeakerEnabled = value;
                this.OnPropertyChanged(nameof(IsSpeakerEnabled));
            }
        }

        private bool _IsMicEnabled = true;
        /// <summary>
        /// Set false when onError or onWarning cannot get a current microphone after
        /// re-enumerating.
        /// </summary>
        public bool IsMicEnabled
        {
            get
            {
                return _IsMicEnabled;
            }
            private set
            {
                if (_IsMicEnabled == value)
                    return;
                _IsMicEnabled = value;
                this.OnPropertyChanged(nameof(IsMicEnabled));
            }
        }

        private bool _IsCameraEnabled = true;
        public bool IsCameraEnabled
        {
            get
            {
                return _IsCameraEnabled;
            }
            private set
            {
                if (_IsCameraEnabled == value)
                    return;
                _IsCameraEnabled = value;
                this.OnPropertyChanged(nameof(IsCameraEnabled));
            }
        }

        private string _CallContent = "邀请连麦";
        public string CallContent
        {
            get
            {
                return _CallContent;
            }
            private set
            {
                if (string.Equals(_CallContent, value, StringComparison.Ordinal))
                    return;
                _CallContent = value;
                this.OnPropertyChanged(nameof(CallContent));
            }
        }

        /// <summary>
        /// 丢包率
        /// </summary>
        private double _LossRate;
        /// <summary>
        /// Downstream loss percentage from the latest speed test, rounded to two decimals.
        /// </summary>
        public double LossRate
        {
            get
            {
                return _LossRate;
            }
            private set
            {
                if (_LossRate == value)
                    return;
                _LossRate = value;
                this.OnPropertyChanged(nameof(LossRate));
            }
        }


        /// <summary>
        /// 网络质量
        /// </summary>
        private string _NetWorkQuality = "良好";
        /// <summary>
        /// Quality label set by onSpeedTest. It starts at the good label, and qualities the switch
        /// does not list leave it unchanged.
        /// </summary>
        public string NetWorkQuality
        {
            get
            {
                return _NetWorkQuality;
            }
            private set
            {
                if (string.Equals(_NetWorkQuality, value, StringComparison.Ordinal))
                    return;
                _NetWorkQuality = value;
                this.OnPropertyChanged(nameof(NetWorkQuality));
            }
        }


        /// <summary>
        /// 可用摄像头列表
        /// </summary>
        private ObservableCollection<DeviceInfo> _CameraList;
        /// <summary>
        /// GetCameraList replaces this with a new collection on every call, so bindings receive a
        /// new instance rather than item changes.
        /// </summary>
        public ObservableCollection<DeviceInfo> CameraList
        {
            get
            {
                return _CameraList;
            }
            private set
            {
                if (Equals(CameraList, value))
                    return;
                _CameraList = value;
                this.OnPropertyChanged(nameof(CameraList));
            }
        }

        /// <summary>
        /// 选定摄像头
        /// </summary>
        private DeviceInfo _SelectedCamera;
        /// <summary>
        /// Pending choice in the settings popup. It is copied from CurrentCamera when the popup
        /// opens, preset by onDeviceChange, and applied by SettingConfirm.
        /// </summary>
        public DeviceInfo SelectedCamera
        {
            get
            {
                return _SelectedCamera;
            }
            set
            {
                if (Equals(_SelectedCamera, value))
                    return;
                _SelectedCamera = value;
                this.OnPropertyChanged(nameof(SelectedCamera));
            }
        }

        /// <summary>
        /// 当前摄像头
        /// </summary>
        private DeviceInfo _CurrentCamera;
        /// <summary>
        /// Device in use. Each GetCameraList call replaces it with a new DeviceInfo, filled in only
        /// when at least one camera is listed, so after enumeration it is non-null even with no
        /// camera.
        /// </summary>
        public DeviceInfo CurrentCamera
        {
            get
            {
                return _CurrentCamera;
            }
            private set
            {
                if (Equals(_CurrentCamera, value))
                    return;
                _CurrentCamera = value;
                this.OnPropertyChanged(nameof(CurrentCamera));
            }
        }

        /// <summary>
        /// 可用麦克风 列表
        /// </summary>
        private ObservableCollection<DeviceInfo> _MicList;
        public ObservableCollection<DeviceInfo> MicList
        {
            get
            {
                return _MicList;
            }
            private set
            {
                if (Equals(MicList, value))
                    return;
                _MicList = value;
                this.OnPropertyChanged(nameof(MicList));
            }
        }

        /// <summary>
        /// 选定麦克风
        /// </summary>
        private DeviceInfo _SelectedMic;
        public DeviceInfo SelectedMic
        {
            get
            {
                return _SelectedMic;
            }
            set
            {
                if (Equals(_SelectedMic, value))
                    return;
                _SelectedMic = value;
                this.OnPropertyChanged(nameof(SelectedMic));
            }
        }

        /// <summary>
        /// 当前麦克风
        /// </summary>
        private DeviceInfo _CurrentMic;
        /// <summary>
        /// Microphone in use, rebuilt the same way by GetMicList and changed otherwise only by
        /// SettingConfirm.
        /// </summary>
        public DeviceInfo CurrentMic
        {
            get
            {
                return _CurrentMic;
            }
            private set
            {
                if (Equals(_CurrentMic, value))
                    return;
                _CurrentMic = value;
                this.OnPropertyChanged(nameof(CurrentMic));
            }
        }

        /// <summary>
        /// 可用扬声器
        /// </summary>
        private ObservableCollection<DeviceInfo> _SpeakerList;
        public ObservableCollection<DeviceInfo> SpeakerList
        {
            get
            {
                return _SpeakerList;
            }
            private set
            {
                if (Equals(SpeakerList, value))
                    return;
                _SpeakerList = value;
                this.OnPropertyChanged(nameof(SpeakerList));
            }
        }

        /// <summary>
        /// 选定扬声器
        /// </summary>
        private DeviceInfo _SelectedSpeaker;
        public DeviceInfo SelectedSpeaker
        {
            get
            {
                return _SelectedSpeaker;
            }
            set
            {
                if (Equals(_SelectedSpeaker, value))
                    return;
                _SelectedSpeaker = value;
                this.OnPropertyChanged(nameof(SelectedSpeaker));
            }
        }

        /// <summary>
        /// 当前扬声器
        /// </summary>
        private DeviceInfo _CurrentSpeaker;
        /// <summary>
        /// Speaker in use, rebuilt the same way by GetSpeakerList and changed otherwise only by
        /// SettingConfirm.
        /// </summary>
        public DeviceInfo CurrentSpeaker
        {
            get
            {
                return _CurrentSpeaker;
            }
            private set
            {
                if (Equals(_CurrentSpeaker, value))
                    return;
                _CurrentSpeaker = value;
                this.OnPropertyChanged(nameof(CurrentSpeaker));
            }
        }

        /// <summary>
        /// 发言钟倒计时
        /// </summary>
        private int _IntervalClock;
        /// <summary>
        /// Seconds left in the speaking interval, reset by StartIntervalTimer and counted down by
        /// IntervalDispatcherTimer_Tick.
        /// </summary>
        public int IntervalClock
        {
            get
            {
                return _IntervalClock;
            }
            private set
            {
                if (_IntervalClock == value)
                    return;
                _IntervalClock = value;
                this.OnPropertyChanged(nameof(IntervalClock));
            }
        }

        /// <summary>
        /// 发言间隔
        /// </summary>
        private int _IntervalTime;
        /// <summary>
        /// Interval length in seconds from the teacher's command; GetNumber makes it 0 when the
        /// command text is not a number.
        /// </summary>
        public int IntervalTime
        {
            get
            {
                return _IntervalTime;
            }
            private set
            {
                if (_IntervalTime == value)
                    return;
                _IntervalTime = value;
                this.OnPropertyChanged(nameof(IntervalTime));
            }
        }

        private string _MuteText = "老师已禁言";
        /// <summary>
        /// Banner explaining why chat input is muted. The countdown handlers rewrite it every
        /// second, and mute commands set the teacher-mute wording.
        /// </summary>
        public string MuteText
        {
            get
            {
                return _MuteText;
            }
            private set
            {
                if (string.Equals(_MuteText, value, StringComparison.Ordinal))
                    return;
                _MuteText = value;
                this.OnPropertyChanged(nameof(MuteText));
            }
        }

        private bool _IsMuted;
        /// <summary>
        /// Final muted state of the chat input. It is recomputed at the end of every
        /// CommandReceived call and changed by the countdown starts and ticks and by CheckIsMuted.
        /// </summary>
        public bool IsMuted
        {
            get
            {
                return _IsMuted;
            }
            set
            {
                if (_IsMuted == value)
                    return;
                _IsMuted = value;
                this.OnPropertyChanged(nameof(IsMuted));
            }
        }

        /// <summary>
        /// 进入教室禁言倒计时
        /// </summary>
        private int _EnterRoomClock;
        /// <summary>
        /// Seconds left of the entry mute, counted down by EnterRoomDispatcherTimer_Tick.
        /// </summary>
        public int EnterRoomClock
        {
            get
            {
                return _EnterRoomClock;
            }
            private set
            {
                if (_EnterRoomClock == value)
                    return;
                _EnterRoomClock = value;
                this.OnPropertyChanged(nameof(EnterRoomClock));
            }
        }

        /// <summary>
        /// 进入教室禁言时间
        /// </summary>
        private int _EnterRoomTime;
        /// <summary>
        /// Entry mute length in seconds from the teacher's command, 0 for non-numeric text.
        /// </summary>
        public int EnterRoomTime
        {
            get
            {
                return _EnterRoomTime;
            }
            private set
            {
                if (_EnterRoomTime == value)
                    return;
                _EnterRoomTime = value;
                this.OnPropertyChanged(nameof(EnterRoomTime));
            }
        }

        /// <summary>
        /// 课程名称
        /// </summary>
        private string _LessonName;
        public string LessonName
        {
            get
            {
                return _LessonName;
            }
            private set
            {
                if (string.Equals(_LessonName, value, StringComparison.Ordinal))
                    return;
                _LessonName = value;
                this.OnPropertyChanged(nameof(LessonName));
            }
        }

        /// <summary>
        /// 课程Id
        /// </summary>
        private string _LessonId;
        public string LessonId
        {
            get
            {
                return _LessonId;
            }
            private set
            {
                if (string.Equals(_LessonId, value, StringComparison.Ordinal))
                    return;
                _LessonId = value;
                this.OnPropertyChanged(nameof(LessonId));
            }
        }

        /// <summary>
        /// 老师信息
        /// </summary>
        private MemberInfo _TeacherInfo;
        public MemberInfo TeacherInfo
        {
            get
            {
                return _TeacherInfo;
            }
            private set
            {
                if (Equals(_TeacherInfo, value))
                    return;
                _TeacherInfo = value;
                this.OnPropertyChanged(nameof(TeacherInfo));
            }
        }
        #endregion

        #region 课节群集合
        /// <summary>
        /// Member list sorted by Role and then Name, showing only LiveMember entries whose IsActive
        /// is true. Messages wraps the shared message list with no filter.
        /// </summary>
        public ICollectionView Members { get; }
        public ICollectionView Messages { get; }
        #endregion

        /// <summary>
        /// Only builds the collection views and commands. No SDK, network or timer work happens
        /// until Loaded.
        /// </summary>
        public LiveWindowViewModel()
        {
            //添加筛选与排序
            Members = LiveMessenger.Members.ToCollectionView().LiveSorting("Role", "Name").LiveFiltering(x => x is LiveMember user && user.IsActive, "IsActive");
            Messages = LiveMessenger.Messages.ToCollectionView();

            DeviceSettingCommand = new RelayCommand(OpenDeviceSetting);
            MicTestCommand = new RelayCommand(MicTest);
            SignInCommand = new RelayCommand(StudentSignIn);
            HandCommand = new RelayCommand(StudentHand);
            MuteAudioCommand = new RelayCommand(MuteAudio);
            MuteMicCommand = new RelayCommand(MuteMic);
            UnMuteAudioCommand = new RelayCommand(UnMuteAudio);
            UnMuteMicCommand = new RelayCommand(UnMuteMic);
            MicVolumeChangeCommand = new RelayCommand(MicVolumeChange);
            AudioVolumeChangeCommand = new RelayCommand(AudioVolumeChange);
            SendMessageCommand = new RelayCommand(SendMessage);
            SpeakerTestCommand = new RelayCommand(SpeakerTest);
            SettingConfirmCommand = new RelayCommand(SettingConfirm);
            CancelCallCommand = new RelayCommand(CancelCall);
            RefreshCommand = new RelayCommand(Refresh);
            ExpanderCommand = new RelayCommand(Expander);
            FullScreenCommand = new RelayCommand<bool>(FullScreen);
            CloseCommand = new RelayCommand(CloseLive);
            OpenCameraCommand = new RelayCommand<bool>(OpenCamera);
        }



        #region 视图加载关闭成功失败

        /// <summary>
        /// Stores the lesson ids, starts IM entry and the server queries without awaiting them,
        /// sets up TRTC and the device lists, and finally polls for IM credentials. The async void
        /// calls run side by side, so none can count on another's result having arrived.
        /// </summary>
        internal async void Loaded(Window win, LessonInfo info)
        {
            Contract.Requires<LessonInfo>(info, nameof(info));

            LessonId = info.LessonId;
            LessonName = info.LessonName;

            // LiveType 1 only shows an informational notice; loading continues the same way.
            if (info.LiveType == 1)
            {
                new MsgWindow(MsgType.Info, "小班课当前仅支持观看\r\n视频连麦等功能正在开发中，敬请期待！") { Owner = win }.Show();
            }

            // EnterAsync uses roomId for the messenger. IsJustEnter lets only the first enter-room
            // mute command after entry start the countdown.
            DataManager.Instance.roomId = info.LessonId;
            DataManager.Instance.IsJustEnter = true;
            LiveAddress = $"{AppSettings.Student}/#/livePlayer";

            // Not awaited, so entry, student info, CDN address, mute list and live time requests
            // all run at once, each using the LessonId set above.
            EnterAsync();

            GetStudentInfo();

            GetCDNAddress();

            CheckIsMuted();

            //直播时长
            QueryLiveTime();

            // The window reference and InitData must come before InitLocalDevice and
            // startSpeedTest, which call DeviceManager and TRTCCloud.
            LiveWindow = win as LiveWindow;
            //配置初始化
            InitData();

            //本地设备获取
            InitLocalDevice();

            //网络质量测速
            startSpeedTest();

            //凭证获取
            while (!MessageViewModel.IsIMLogined && !DataManager.Instance.IsHaveInfo())
            {
                // Retries every 3 seconds until IM reports logged in or DataManager already holds
                // credentials. GetUserSig is async void, so a slow request can overlap the next
                // attempt.
                GetUserSig();

                await Task.Delay(3000).ConfigureAwait(false);
            }
            // Runs after the credential loop exits; GetCDNAddress may already have hidden the
            // overlay.
            IsLoading = false;
        }

        /// <summary>
        /// 关闭教室
        /// </summary>
        public async void CloseWindow()
        {
            // A student replaced by another device leaves without quitting the group and sends no
            // mic-off command. Otherwise the mic is released first and the group is then quit.
            if (!IsOtherEquipmentLogin)
            {
                if (IsShowMic)
                {
                    await LiveMessenger.SendCommandAsync(OpCode.客户端下麦, null).ConfigureAwait(true);
                }

                await LeaveAsync(true).ConfigureAwait(false);
            }
            else
            {
                await LeaveAsync(false).ConfigureAwait(false);

            }
            // An empty CurrentTime means the live timer never ticked; the browser view is reloaded
            // in that case.
            if (string.IsNullOrEmpty(CurrentTime))
            {
                ChromiumView.Reload();
            }
            // Stops all three timers. The two countdown fields are set to null so a later
            // StartIntervalTimer or StartEnterRoomTimer builds new ones.
            DeleteLivedispatcherTimer();
            StopEnterRoomTimer();
            StopIntervalTimer();
            EnterRoomDispatcherTimer = null;
            IntervalDispatcherTimer = null;
            // The web player is destroyed before TRTCExitRoom releases the SDK views and
            // callbacks.
            executeScriptAsync?.Invoke("window.destroy();");

            //实时音视频销毁
            TRTCExitRoom();

            // The server exit notice is sent only when the student was neither removed nor
            // replaced by another device.
            if (IsKickOut is false && IsOtherEquipmentLogin is false)
            {
                //通知离开直播间
                ExitRoom();
            }
        }
        #endregion

        /// <summary>
        /// Waits a second and then rebuilds the remote view, so AddCustomVideoView reads the
        /// container's actual size after the expander change. It does nothing unless the student is
        /// on the mic with a known remote user.
        /// </summary>
        private async void Expander()
        {
            await Task.Delay(1000).ConfigureAwait(true);
            if (IsShowMic && !string.IsNullOrEmpty(RemoteUserId))
            {
                RemoveCustomVideoView();
                AddCustomVideoView(RemoteUserId);
            }
        }

        private void Refresh()
        {
            // Setting IsShowLive false here and true at the end raises two change notifications
            // around the source switch.
            IsShowLive = false;
            // On the mic with a remote user the CDN player stays hidden, because the TRTC view is
            // showing.
            if (IsShowMic && !string.IsNullOrEmpty(RemoteUserId))
            {
                IsShowCDN = false;
            }
            else
            {
                // With no address yet, GetCDNAddress fetches it and loads it into the page when it
                // arrives; with an address, the page is only reloaded.
                if (string.IsNullOrEmpty(CDNAddress))
                {
                    GetCDNAddress();
                }
                else
                {
                    executeScriptAsync?.Invoke("window.reload();");
                }
                IsShowCDN = true;
            }
            IsShowLive = true;
        }

        /// <summary>
        /// 指令刷新
        /// </summary>
        private async void CommandRefresh()
        {
            // Reloads the page player twice, about 3 and 9 seconds after the refresh command.
            await Task.Delay(3000).ConfigureAwait(false);
            executeScriptAsync?.Invoke("window.reload();");
            await Task.Delay(6000).ConfigureAwait(false);
            executeScriptAsync?.Invoke("window.reload();");
        }
        /// <summary>
        /// 开始直播刷新
        /// </summary>
        private async void WaitRefresh()
        {
            // Gives the start command 4 seconds, refreshes once if the player is hidden, and then
            // keeps refreshing every second while IsShowLive stays false.
            await Task.Delay(4000).ConfigureAwait(true);

            if (!IsShowLive)
            {
                Refresh();
            }
            while (!IsShowLive)
            {
                await Task.Delay(1000).ConfigureAwait(true);
                Refresh();
            }
        }
        /// <summary>
        /// Every full-screen change also runs Refresh, which reloads or re-fetches the stream for
        /// the new layout.
        /// </summary>
        private void FullScreen(bool isfull)
        {
            IsFullScreen = isfull;

            Refresh();
        }

        /// <summary>
        /// Used by the close button and the kick-out command. IsCloseLive is set before the window
        /// closes.
        /// </summary>
        private void CloseLive()
        {
            IsCloseLive = true;
            LiveWindow.Close();
        }

        /// <summary>
        /// Toggles on the caption text. Starting unmutes the speaker and plays the test file;
        /// stopping ends the test and zeroes the meter. With no current speaker it shows the device
        /// error and changes nothing.
        /// </summary>
        private void SpeakerTest()
        {
            if (CurrentSpeaker == null)
            {
                ShowMessage(MsgType.DeviceError, "扬声器");
                return;
            }
            if (SpeakerBtnName is "测试扬声器")
            {
                SpeakerBtnName = "停止测试";
                DeviceManager.setCurrentDeviceMute(TRTCDeviceType.TRTCDeviceTypeSpeaker, false);
                DeviceManager.startSpeakerDeviceTest(mTestPath);
            }
            else
            {
                SpeakerBtnName = "测试扬声器";
                DeviceManager.stopSpeakerDeviceTest();
                SpeakerTestVolume = 0;
            }
        }




        /// <summary>
        /// Same toggle for the microphone. Starting unmutes the mic before the capture test begins.
        /// </summary>
        private void MicTest()
        {
            if (CurrentMic == null)
            {
                ShowMessage(MsgType.DeviceError, "麦克风");
                return;
            }

            if (MicBtnName is "测试麦克风")
            {
                MicBtnName = "停止测试";
                DeviceManager.setCurrentDeviceMute(TRTCDeviceType.TRTCDeviceTypeMic, false);
                // 200 sets the interval, in milliseconds, at which onTestMicVolume reports the
                // captured level.
                DeviceManager.startMicDeviceTest(200);
            }
            else
            {
                MicBtnName = "测试麦克风";
                DeviceManager.stopMicDeviceTest();
                MicTestVolume = 0;
            }
        }

        /// <summary>
        /// 确认
        /// </summary>
        private void SettingConfirm()
        {
            // Applies each selected device only when one is chosen and differs from the one in
            // use, then calls the test methods again to stop any test still running, because those
            // methods toggle on the caption.
            if (SettingPopupOpen)
            {
                SettingPopupOpen = false;

                if (SelectedCamera != null && SelectedCamera != CurrentCamera)
                {
                    DeviceManager.setCurrentDevice(TRTCDeviceType.TRTCDeviceTypeCamera, SelectedCamera.DeviceId);
                    CurrentCamera = SelectedCamera;
                }

                if (SelectedMic != null && SelectedMic != CurrentMic)
                {
                    DeviceManager.setCurrentDevice(TRTCDeviceType.TRTCDeviceTypeMic, SelectedMic.DeviceId);
                    CurrentMic = SelectedMic;
                }

                if (SelectedSpeaker != null && SelectedSpeaker != CurrentSpeaker)
                {
                    DeviceManager.setCurrentDevice(TRTCDeviceType.TRTCDeviceTypeSpeaker, SelectedSpeaker.DeviceId);
                    CurrentSpeaker = SelectedSpeaker;
                }
            }
            if (MicBtnName is "停止测试")
            {
                MicTest();
            }
            if (SpeakerBtnName is "停止测试")
            {
                SpeakerTest();
            }
        }
        /// <summary>
        /// The four mute handlers update the bound flag and the device mute together, and do
        /// nothing when there is no current device.
        /// </summary>
        private void MuteAudio()
        {
            if (CurrentSpeaker == null)
            {
                return;
            }
            IsMuteSpeaker = true;
            DeviceManager.setCurrentDeviceMute(TRTCDeviceType.TRTCDeviceTypeSpeaker, true);
        }
        private void UnMuteAudio()
        {
            if (CurrentSpeaker == null)
            {
                return;
            }
            IsMuteSpeaker = false;
            DeviceManager.setCurrentDeviceMute(TRTCDeviceType.TRTCDeviceTypeSpeaker, false);
        }
        private void MuteMic()
        {
            if (CurrentMic == null)
            {
                return;
            }
            IsMuteMic = true;
            DeviceManager.setCurrentDeviceMute(TRTCDeviceType.TRTCDeviceTypeMic, true);
        }
        private void UnMuteMic()
        {
            if (CurrentMic == null)
            {
                return;
            }
            IsMuteMic = false;
            DeviceManager.setCurrentDeviceMute(TRTCDeviceType.TRTCDeviceTypeMic, false);
        }
        /// <summary>
        /// Pushes the bound MicVolume to the device; changing the slider value alone does not
        /// change the device volume.
        /// </summary>
        private void MicVolumeChange()
        {
            if (CurrentMic != null)
            {
                DeviceManager.setCurrentDeviceVolume(TRTCDeviceType.TRTCDeviceTypeMic, MicVolume);
            }
        }
        private void AudioVolumeChange()
        {
            if (CurrentSpeaker != null)
            {
                DeviceManager.setCurrentDeviceVolume(TRTCDeviceType.TRTCDeviceTypeSpeaker, SpeakerVolume);
            }
        }

        /// <summary>
        /// Starts or stops the local preview with no native window handle, rendering through the
        /// view that AddCameraVideoView builds. With no current camera it only shows a toast.
        /// </summary>
        private void OpenCamera(bool IsOpen)
        {
            if (CurrentCamera == null)
            {
                Toast.Show("摄像头打开失败，请检查本地电脑设备!");
                return;
            }

            if (IsOpen)
            {
                TRTCCloud.startLocalPreview(IntPtr.Zero);
                AddCameraVideoView();
            }
            else
            {
                TRTCCloud.stopLocalPreview();
                RemoveCameraVideoView();
            }
        }

        private void StudentSignIn()
        {
            SignIn();
        }

        /// <summary>
        /// The first click, when IsHanded is false, sets it and shows a toast that hand-raising is
        /// not open. Clicks while IsHanded is true send the hand request through Hand.
        /// </summary>
        private void StudentHand()
        {
            if (IsHanded)
            {
                Hand();
            }
            else
            {
                IsHanded = true;
                Toast.Show("课程暂未开启举手发言模式，待课程开启后可以使用举手发言功能");
            }
        }

        /// <summary>
        /// Sends the mic-off command to the teacher before resetting the local flags and switching
        /// back to the CDN player.
        /// </summary>
        private async void CancelCall()
        {
            await LiveMessenger.SendCommandAsync(OpCode.客户端下麦, null).ConfigureAwait(true);

            IsShowMic = false;
            IsShowHand = false;
            Toast.Show("下麦成功,可以手动选择是否再次举手");

            SwitchToTRTC(false);
        }

        /// <summary>
        /// Seeds the popup choices with the devices in use, so confirming without picking anything
        /// changes no device.
        /// </summary>
        private void OpenDeviceSetting()
        {
            SettingPopupOpen = true;
            SelectedCamera = CurrentCamera;
            SelectedMic = CurrentMic;
            SelectedSpeaker = CurrentSpeaker;
        }

        /// <summary>
        /// TRTC连麦直播
        /// flag true 开启  false 关闭
        /// </summary>
        /// <param name="flag"></param>
        private void SwitchToTRTC(bool flag)
        {
            // The CDN view shows exactly when TRTC is off.
            IsShowCDN = !flag;
            if (flag)
            {
                // Going on the mic destroys the web player and joins the TRTC room as an anchor
                // through EnterRoom.
                executeScriptAsync?.Invoke("window.destroy();");
                EnterRoom();
            }
            else
            {
                // Leaving the mic exits the room, disposes the remote view, unregisters every
                // view, restarts the web player and stops mic capture.
                TRTCCloud.exitRoom();
                if (videoView != null)
                {
                    videoView.RemoveEngine(TRTCCloud);
                    videoView.Dispose();
                }
                TXLiteAVVideoView.RemoveAllRegEngine();
                
                executeScriptAsync?.Invoke("window.reload();");
                TRTCCloud.stopLocalAudio();
            }
        }

        /// <summary>
        /// 启动发言钟
        /// </summary>
        public void StartIntervalTimer()
        {
            // Creates the timer once and reuses it. Each call restarts the countdown from
            // IntervalTime and mutes input.
            if (IntervalDispatcherTimer is null)
            {
                IntervalDispatcherTimer = new DispatcherTimer();
                IntervalDispatcherTimer.Interval = TimeSpan.FromSeconds(1);
                IntervalDispatcherTimer.Tick += IntervalDispatcherTimer_Tick;
            }
            IntervalDispatcherTimer.Start();
            IntervalClock = IntervalTime;
            MuteText = "每隔" + IntervalTime + "秒可以发言,剩余" + IntervalTime + "秒";
            IsMuted = true;
        }

        /// <summary>
        /// Shows the count before decrementing. With IntervalTime 10, the ticks show 10, 9, down to
        /// 1, and the eleventh tick finds 0, stops the timer and unmutes, about 11 seconds in all.
        /// </summary>
        private void IntervalDispatcherTimer_Tick(object sender, System.EventArgs e)
        {
            if (IntervalClock <= 0)
            {
                if (IntervalDispatcherTimer != null)
                {
                    IntervalDispatcherTimer.Stop();
                }
                IsMuted = false;
            }
            else
            {

                MuteText = "每隔" + IntervalTime + "秒可以发言,剩余" + IntervalClock + "秒";
                IntervalClock--;
            }
        }

        public void StopIntervalTimer()
        {
            if (IntervalDispatcherTimer != null)
                IntervalDispatcherTimer.Stop();
        }

        /// <summary>
        /// 启动禁言定时器
        /// </summary>
        public void StartEnterRoomTimer()
        {
            // Creates the timer once. Each start resets the clock to EnterRoomTime and mutes
            // input.
            if (EnterRoomDispatcherTimer is null)
            {
                EnterRoomDispatcherTimer = new DispatcherTimer();
                EnterRoomDispatcherTimer.Interval = TimeSpan.FromSeconds(1);
                EnterRoomDispatcherTimer.Tick += EnterRoomDispatcherTimer_Tick;
            }
            EnterRoomDispatcherTimer.Start();
            EnterRoomClock = EnterRoomTime;
            MuteText = "进入直播间禁言中,剩余" + EnterRoomTime + "秒";
            IsMuted = true;
        }

        /// <summary>
        /// Decrements before showing. With EnterRoomTime 5, the ticks show 4, 3, 2, 1, 0, and the
        /// sixth tick stops the timer and unmutes.
        /// </summary>
        private void EnterRoomDispatcherTimer_Tick(object sender, System.EventArgs e)
        {
            if (EnterRoomClock <= 0)
            {
                if (EnterRoomDispatcherTimer != null)
                {
                    EnterRoomDispatcherTimer.Stop();
                }
                IsMuted = false;
            }
            else
            {
                EnterRoomClock--;
                MuteText = "进入直播间禁言中,剩余" + EnterRoomClock + "秒";
            }
        }
        public void StopEnterRoomTimer()
        {
            if (EnterRoomDispatcherTimer != null)
                EnterRoomDispatcherTimer.Stop();
        }
        /// <summary>
        /// QueryLiveTime and the start-class command can both call this. Only the first call
        /// creates and starts a timer; later calls leave it running.
        /// </summary>
        private void StartLiveTime()
        {
            if (LivedispatcherTimer is null)
            {
                LivedispatcherTimer = new DispatcherTimer();
                LivedispatcherTimer.Tick += LivedispatcherTimer_Tick;
                LivedispatcherTimer.Interval = TimeSpan.FromSeconds(1);
                LivedispatcherTimer.Start();
            }

        }

        /// <summary>
        /// Turns LiveTime into HH:MM:SS. After incrementing 3724 to 3725: h = 1, m = (3725 − 3600)
        /// / 60 = 2, s = 3725 − 3600 − 120 = 5, giving 01:02:05. Hours are not capped, so 100 hours
        /// prints as 100.
        /// </summary>
        private void LivedispatcherTimer_Tick(object sender, EventArgs e)
        {
            LiveTime += 1;
            int h = LiveTime / 3600;
            int m = (LiveTime - h * 3600) / 60;
            int s = LiveTime - h * 3600 - m * 60;
            CurrentTime = string.Format("{0:D2}:{1:D2}:{2:D2}", h, m, s);
        }

        /// <summary>
        /// Stops, detaches and clears the timer so StartLiveTime can create a new one; LiveTime
        /// itself is kept.
        /// </summary>
        public void DeleteLivedispatcherTimer()
        {
            if (LivedispatcherTimer != null)
            {
                LivedispatcherTimer.Stop();
                LivedispatcherTimer.Tick -= LivedispatcherTimer_Tick;
                LivedispatcherTimer = null;
            }

        }

        #region 直播间

        /// <summary>
        /// 进入教室
        /// </summary>
        /// <returns></returns>
        private async void EnterAsync()
        {
            // The status handler is attached before entry so status changes during entry are seen.
            // The command handler is attached only when entry returns code 0.
            TIManager.StaticPropertyChanged += TIManager_StaticPropertyChanged;
            // GetPersonMembersAsync is passed as the member source and uses the LessonId set in
            // Loaded.
            int Code = await LiveMessenger.EnterAsync(Role.Member, DataManager.Instance.roomId, DataManager.Instance.userId, GetPersonMembersAsync).ConfigureAwait(false);
            if (Code == 0)
            {
                LiveMessenger.CommandReceived += LiveIManager_CommandReceived;
            }
        }
        /// <summary>
        /// 离开教室
        /// </summary>
        /// <returns></returns>
        private async Task LeaveAsync(bool quitGroup)
        {
            // Handlers are detached only after the leave completes, so commands that arrive during
            // it still reach CommandReceived.
            await LiveMessenger.LeaveAsync(quitGroup).ConfigureAwait(false);
            LiveMessenger.CommandReceived -= LiveIManager_CommandReceived;
            TIManager.StaticPropertyChanged -= TIManager_StaticPropertyChanged;
        }
        /// <summary>
        /// IM 断线时显示重连，连上后隐藏
        /// </summary>
        private void TIManager_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Connecting is ignored so the reconnect banner does not flip during a retry; any
            // other state than Connected shows it.
            if (e.PropertyName == nameof(TIManager.NetworkStatus) && TIManager.NetworkStatus is not NetworkStatus.Connecting)
            {
                IsIMLossed = TIManager.NetworkStatus is not NetworkStatus.Connected;
            }
        }
        /// <summary>
        /// Reposts each command to App.UIScheduler, because CommandReceived opens windows and sets
        /// bound properties.
        /// </summary>
        private void LiveIManager_CommandReceived(LiveMember sender, LiveMessage e)
        {
            //主线程调用
            Task.Factory.StartNew(CommandReceived, e, App.UIScheduler);
        }

        /// <summary>
        /// 指令事件
        /// </summary>
        /// <param name="message"></param>
        private void CommandReceived(LiveMessage message)
        {
            // Drops null messages and commands that arrive while the window is not loaded.
            if (message == null)
            {
                return;
            }
            if (!LiveWindow.IsLoaded)
            {
                return;
            }
            switch (message.Code)
            {
                // The command text is the sign-in number (0 if not numeric). ShowDialog blocks
                // this handler until the dialog closes, for example through the sign-in success
                // command.
                case OpCode.发起签到:
                    SigninWindow = new SigninWindow(GetNumber(message.Text))
                    {
                        DataContext = this,
                        Owner = LiveWindow
                    };
                    SigninWindow.ShowDialog();
                    break;
                case OpCode.客户端签到成功:
                    if (SigninWindow != null && SigninWindow.IsLoaded)
                    {
                        SigninWindow.Close();
                        Toast.Show("签到成功", 2048);
                    }
                    break;
                // Opening hand-raising clears IsHanded, so the next StudentHand click shows the
                // toast again before requests are sent.
                case OpCode.老师开启举手:
                    IsShowHand = true;
                    IsHanded = false;
                    ShowTip(OperateType.LauchHand);
                    break;
                case OpCode.老师取消举手:
                    IsShowHand = false;
                    ShowTip(OperateType.CancelHand);
                    break;
                // Mic invites, mic-off, removal, mute and unmute apply only when this user's id is
                // in UserIDs.
                case OpCode.老师了解并邀请连麦:
                    if (message.UserIDs.Contains(DataManager.Instance.userId))
                    {
                        IsShowHand = false;
                        IsShowMic = true;
                        ShowTip(OperateType.StartCall);
                        SwitchToTRTC(true);
                    }
                    break;
                case OpCode.客户端下麦:
                    if (message.UserIDs.Contains(DataManager.Instance.userId))
                    {
                        IsShowMic = false;
                        IsShowHand = false;
                        Toast.Show("老师点击了下麦", 2048);
                        SwitchToTRTC(false);
                    }
                    break;
                // Class end tears down TRTC and the web player, shows the end tip and stops the
                // live timer, but leaves the window open.
                case OpCode.下课:
                    TipText = "本节课结束啦！";
                    TipImage = R.Get<BitmapFrame>("直播.提示_下课");
                    TRTCExitRoom();
                    executeScriptAsync?.Invoke("window.destroy();");
                    IsShowLive = false;
                    IsCloseLive = true;
                    IsLoading = false;
                    IsShowHand = false;
                    DeleteLivedispatcherTimer();
                    break;
                case OpCode.踢出课堂:
                    if (message.UserIDs.Contains(DataManager.Instance.userId))
                    {
                        Toast.Show("您已被禁止参加本节课", 2048);
                        IsKickOut = true;
                        CloseLive();
                    }
                    break;
                // A notice whose policy has the Mute flag turns mute-all on. A later notice
                // without it turns mute-all off and shows a toast only if mute-all had been on.
                case OpCode.通知:
                    Notification notification = message.Parse<Notification>();
                    if (notification != null)
                    {
                        if (notification.Policy.HasFlag(Policy.Mute))
                        {
                            IsMuteAllStrategy = true;
                            MuteText = "老师已禁言";
                            Toast.Show("老师已开启全员禁言");
                        }
                        else
                        {
                            if (IsMuteAllStrategy)
                            {
                                Toast.Show("老师已解除全员禁言");
                                IsMuteAllStrategy = false;
                            }
                        }
                    }
                    break;
                // Honoured once per entry: IsJustEnter is cleared once the countdown starts, so
                // repeats are ignored.
                case OpCode.进入教室禁言:
                    if (DataManager.Instance.IsJustEnter)
                    {
                        IsEnterRoomStrategy = true;
                        EnterRoomTime = GetNumber(message.Text);
                        StartEnterRoomTimer();
                        DataManager.Instance.IsJustEnter = false;
                    }
                    break;
                case OpCode.取消教室禁言:
                    IsEnterRoomStrategy = false;
                    StopEnterRoomTimer();
                    break;
                // Only records the interval; the countdown starts when the student sends a
                // message.
                case OpCode.发言钟:
                    IsIntervalStrategy = true;
                    IntervalTime = GetNumber(message.Text);
                    break;
                case OpCode.关闭发言钟:
                    IsIntervalStrategy = false;
                    StopIntervalTimer();
                    break;
                case OpCode.禁言:
                    if (message.UserIDs.Contains(DataManager.Instance.userId))
                    {
                        MuteText = "老师已禁言";
                        IsMuteStrategy = true;
                        Toast.Show("你被老师禁言了！");
                    }
                    break;
                case OpCode.取消禁言:
                    if (message.UserIDs.Contains(DataManager.Instance.userId))
                    {
                        IsMuteStrategy = false;
                        Toast.Show("您已被老师解除禁言");
                    }
                    break;
                case OpCode.客户端开启抢答:
                    // A payload that does not parse opens no answer card.
                    AnswerInfo info = message.Parse<AnswerInfo>();
                    if (info != null)
                    {
                        cardWindow = new AnswerCardWindow()
                        {
                            Owner = LiveWindow,
                        };
                        cardWindow.DataContext = new AnswerCardViewModel(info, cardWindow);
                        cardWindow.ShowDialog();
                    }
                    break;
                case OpCode.客户端结束抢答:
                    if (cardWindow != null && cardWindow.IsLoaded)
                    {
                        cardWindow.Close();
                        Toast.Show("抢答结束", 2048);
                    }
                    break;
                case OpCode.客户端开始上课:
                    Toast.Show("老师已开始上课", 2048);
                    break;
                case OpCode.链接失效:
                    Toast.Show(message.Text, 2048);
                    break;
                // The notice dialog blocks until it is dismissed, and then the window closes.
                case OpCode.强制退出:
                    new InfoWindow(message.Text, true) { Owner = LiveWindow }.ShowDialog();
                    IsCloseLive = true;
                    LiveWindow.Close();
                    break;
                // Only the text "window" takes this path. CloseWindow runs before the notice
                // dialog, and the window closes after the dialog is dismissed.
                case OpCode.强制下线:
                    if (message.Text is "window")
                    {
                        IsOtherEquipmentLogin = true;
                        IsCloseLive = true;
                        CloseWindow();
                        new InfoWindow("已在其他设备进入直播间,该直播间已关闭", true) { Owner = LiveWindow }.ShowDialog();
                        LiveWindow.Close();
                    }
                    break;
                // Marks the lesson as in progress, starts the live timer if needed, and refreshes
                // the player until it shows.
                case OpCode.开始上课:
                    ExitText = "课节正在进行中\r\n\r\n是否确定要退出直播教室";
                    StartLiveTime();
                    Refresh();
                    WaitRefresh();
                    break;
                case OpCode.客户端点击开始直播:
                    Refresh();
                    WaitRefresh();
                    break;
                case OpCode.客户端刷新:
                    CommandRefresh();
                    break;
            }

            // Resolves IsMuted after every command. Personal mute wins, then mute-all, which also
            // stops both countdowns. Otherwise input stays muted only while an active strategy's
            // timer is running; for example, with the interval strategy on and its timer stopped,
            // IsMuted becomes false.
            if (IsMuteStrategy)
            {
                IsMuted = true;
            }
            else
            {
                if (IsMuteAllStrategy)
                {
                    IsMuted = true;
                    StopIntervalTimer();
                    StopEnterRoomTimer();
                }
                else
                {
                    if (IsIntervalStrategy || IsEnterRoomStrategy)
                    {
                        IsMuted = IntervalDispatcherTimer?.IsEnabled == true || EnterRoomDispatcherTimer?.IsEnabled == true;
                    }
                    else
                    {
                        IsMuted = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the request fails or the list is empty; otherwise the lesson's members
        /// as ILiveMember.
        /// </summary>
        private async Task<IEnumerable<ILiveMember>> GetPersonMembersAsync()
        {
            var result = await GatewayFactory.GetAsync<ReadOnlyCollection<PersonMember>>(URLs.Course.GetPersonInfo + "?lessonId=" + LessonId).ConfigureAwait(false);
            if (result != null && result.IsSuccess)
            {
                ReadOnlyCollection<PersonMember> members = result.Data;
                if (members != null && members.Count > 0)
                {
                    return members;
                }
            }
            return null;
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <returns></returns>
        private async void SendMessage()
        {
            // Clears the box before sending so the text is taken once. Whitespace-only text is
            // dropped without sending.
            string Text = MessageTxt;
            MessageTxt = string.Empty;
            if (!string.IsNullOrWhiteSpace(Text))
            {
                await LiveMessenger.SendMessageAsync(Text).ConfigureAwait(false);
                // After each send under the interval strategy the countdown restarts and input is
                // muted.
                if (IsIntervalStrategy)
                {
                    StartIntervalTimer();
                }
            }
        }

        /// <summary>
        /// 获取userSig
        /// </summary>
        public static async void GetUserSig()
        {
            // Fetches credentials, stores them in DataManager with Upgrade, and logs into IM with
            // the stored values. Any exception, including one from a null result, is logged rather
            // than thrown.
            try
            {
                var result = await GatewayFactory.GetAsync<TRTCInfo>(URLs.Live.GetUserSig).ConfigureAwait(false);
                if (result.IsSuccess && result.Data != null)
                {
                    DataManager.Instance.Upgrade(result.Data);
                    await TIManager.LoginAsync(DataManager.Instance.SDKAppId, DataManager.Instance.userId, DataManager.Instance.UserSig).ConfigureAwait(false);
                }

            }
            catch (Exception e)
            {
                Log.Error("登录IM出错!", e);
            }
        }
        /// <summary>
        /// 学生签到
        /// </summary>
        /// <returns></returns>
        public async void SignIn()
        {
            // Records the sign-in on the server first and only then tells the group.
            // ConfigureAwait(true) keeps the failure toast on the UI thread.
            var para = new { lessonId = LessonId };
            var result = await GatewayFactory.PostAsync<bool>(URLs.Live.StudentSignIn, para).ConfigureAwait(true);
            if (result.IsSuccess)
            {
                await LiveMessenger.SendCommandAsync(OpCode.客户端签到, null).ConfigureAwait(false);
            }
            else
            {
                Log.Error("签到出错:" + result.Message);
                Toast.Show(result.Message, 2048);
            }
        }
        /// <summary>
        /// Elapsed time is currentTime minus createdTime of the first record. For example, 10:00:00
        /// and 10:05:30 give 330 seconds, so the first tick shows 00:05:31. If either time fails to
        /// parse, LiveTime keeps its value and the timer still starts.
        /// </summary>
        public async void QueryLiveTime()
        {
            var para = new { lessonId = LessonId };
            var result = await GatewayFactory.PostAsync<List<LiveRecord>>(URLs.Live.QueryRecord, para).ConfigureAwait(true);
            if (result.IsSuccess && result.Data != null && result.Data.Count > 0)
            {
                if (DateTime.TryParse(result.Data[0].createdTime, out DateTime createTime) && DateTime.TryParse(result.Data[0].currentTime, out DateTime currentTime))
                {
                    LiveTime = (int)currentTime.Subtract(createTime).TotalSeconds;
                    // Clamped so a current time earlier than the creation time gives 0 instead of
                    // a negative count.
                    LiveTime = LiveTime > 0 ? LiveTime : 0;
                }
                ExitText = "课节正在进行中\r\n\r\n是否确定要退出直播教室";
                StartLiveTime();
            }
            else
            {
                LiveTime = 0;
                ExitText = "是否确定要退出直播教室";
            }
        }

        /// <summary>
        /// 检查是否被老师禁言
        /// </summary>
        private async void CheckIsMuted()
        {
            var para = new { lessonId = LessonId };
            // Marks the student muted when their userId appears as a MuteId in the server's mute
            // list; a failed request only shows a toast and logs.
            var result = await GatewayFactory.PostAsync<List<MuteInfo>>(URLs.Live.GetMuteList, para).ConfigureAwait(true);
            if (result.IsSuccess)
            {
                if (result.Data != null)
                {
                    if (result.Data != null && result.Data.Count > 0)
                    {
                        if (result.Data.FirstOrDefault(x => x.MuteId == DataManager.Instance.userId) != null)
                        {
                            IsMuted = true;
                            IsMuteStrategy = true;
                        }
                    }
                }
            }
            else
            {
                Toast.Show("获取禁言名单出错!", 2048);
                Log.Error("查询禁言列表出错" + result.Message);
            }
        }

        /// <summary>
        /// With ConfigureAwait(false) the continuation may run off the UI thread, so ShowTip goes
        /// through Dispatcher.Invoke.
        /// </summary>
        private async void Hand()
        {
            var result = await GatewayFactory.PostAsync<bool>(URLs.Live.StudentHand, new { lessonId = LessonId }).ConfigureAwait(false);
            if (result.IsSuccess)
            {
                await LiveMessenger.SendCommandAsync(OpCode.客户端询问是否向老师举手, null).ConfigureAwait(true);

                Dispatcher.Invoke(() =>
                {
                    ShowTip(OperateType.HandSuccess);
                });
            }
            else
            {
                IsHanded = false;
                Log.Error("发起举手失败:" + result.Message);
                Toast.Show(result.Message, 2048);
            }
        }

        /// <summary>
        /// 离开直播间
        /// </summary>
        private async void ExitRoom()
        {
            // Tells the server the student left; a failure is only logged.
            var result = await GatewayFactory.PostAsync<bool>(URLs.Live.ExitRoom, new { lessonId = LessonId }).ConfigureAwait(false);
            if (!result.IsSuccess)
            {
                Log.Error("离开直播间出错" + result.Message);
            }
        }

        /// <summary>
        /// 请求直播云地址
        /// </summary>
        private async void GetCDNAddress()
        {
            // Any success hides the loading overlay, even when Data is not a string.
            var result = await GatewayFactory.PostAsync<string>(URLs.Live.GetCDNAddress, new { lessonId = LessonId }).ConfigureAwait(false);
            if (result.IsSuccess)
            {
                IsLoading = false;

                if (result.Data is string liveAddress)
                {
                    CDNAddress = liveAddress;
                    // JsonConvert.ToString turns the address into a quoted, escaped JavaScript
                    // string literal before it is put into the script.
                    executeScriptAsync?.Invoke($"window.load({JsonConvert.ToString(CDNAddress)});");
                }
            }
            else
            {
                Toast.Show(result.Message, 2048);
            }
        }

        private async void GetStudentInfo()
        {
            // Reads nickname and name from the returned JSON and also stores the nickname in
            // DataManager as the user name.
            var result = await GatewayFactory.GetAsync<object>(URLs.User.GetBaseInfo).ConfigureAwait(false);
            if (result.IsSuccess)
            {
                if (result.Data is JObject jObject)
                {
                    UserInfo.StudentNickName = jObject.Value<string>("nickname");
                    UserInfo.StudentName = jObject.Value<string>("name");
                    DataManager.Instance.userName = UserInfo.StudentNickName;
                }

            }
        }
        #endregion

        #region 通用方法

        /// <summary>
        /// Builds the dialog on the UI thread. It is owned by the live window while that is loaded
        /// and shown topmost otherwise; exceptions are logged.
        /// </summary>
        public void ShowMessage(MsgType type, string message)
        {
            try
            {
                Dispatcher.Invoke(() =>
                {
                    var win = new MsgWindow(type, message);
                    if (LiveWindow.IsLoaded)
                    {
                        win.Owner = LiveWindow;
                    }
                    else
                    {
                        win.Topmost = true;
                    }
                    win.Show();
                });
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Only the four listed operate types produce a prompt; any other leaves the message empty
        /// and shows nothing.
        /// </summary>
        private void ShowTip(OperateType operateType)
        {
            string message = string.Empty;
            switch (operateType)
            {
                case OperateType.LauchHand:
                    message = "老师已开启举手模式 , 请点击右下方按钮举手发言";
                    break;
                case OperateType.HandSuccess:
                    message = "举手成功 , 请等待老师邀请连麦";
                    break;
                case OperateType.CancelHand:
                    message = "举手模式已取消";
                    break;
                case OperateType.StartCall:
                    message = "连麦成功,正在和老师连麦对话";
                    break;
            }

            if (!string.IsNullOrEmpty(message))
            {
                var win = new PromptWindow(operateType, message);
                if (LiveWindow != null && LiveWindow.IsLoaded)
                {
                    win.Owner = LiveWindow;
                }
                else
                {
                    win.Topmost = true;
                }
                win.Show();
            }
        }

        /// <summary>
        /// Returns 0 for null, empty or non-numeric text, because TryParse sets the out value to 0
        /// on failure; "15" gives 15.
        /// </summary>
        public static int GetNumber(string str)
        {
            int value;
            int.TryParse(str, out value);
            return value;
        }
        #endregion

        #region TRTC
        /// <summary>
        /// Takes the shared SDK instance, gets its device manager, and registers this object for
        /// all SDK callbacks.
        /// </summary>
        private void InitData()
        {
            //实时连麦直播
            TRTCCloud = DataManager.Instance.trtcCloud;
            DeviceManager = TRTCCloud.getDeviceManager();
            TRTCCloud.addCallback(this);
        }

        public void EnterRoom()
        {
            TRTCParams trtcParams = new TRTCParams();
            trtcParams.sdkAppId = DataManager.Instance.SDKAppId;
            // The numeric room id is left at 0 so the string id LessonId names the room.
            trtcParams.roomId = 0;
            trtcParams.userId = DataManager.Instance.userId;
            trtcParams.userSig = DataManager.Instance.UserSig;
            trtcParams.strRoomId = LessonId;
            // Anchor role lets the student publish audio while on the mic.
            trtcParams.role = TRTCRoleType.TRTCRoleAnchor;
            trtcParams.privateMapKey = "";
            trtcParams.businessInfo = "";
            TRTCCloud.enterRoom(ref trtcParams, TRTCAppScene.TRTCAppSceneVideoCall);

            // Volume evaluation every 300 ms.
            TRTCCloud.enableAudioVolumeEvaluation(300);

            //启动音视频AEC和ANS功能
            string jsonParams1 = "{\"api\":\"enableAudioAEC\",\"params\":{";
            jsonParams1 += "\"enable\":1}}";
            // The experimental API takes a JSON command; these two calls enable echo cancellation
            // and noise suppression.
            TRTCCloud.callExperimentalAPI(jsonParams1);
            string jsonParams = "{\"api\":\"enableAudioANS\",\"params\":{";
            jsonParams += "\"enable\":1}}";
            TRTCCloud.callExperimentalAPI(jsonParams);

            // Encoder and QoS settings come from DataManager and are passed by ref, as the SDK
            // signature requires.
            TRTCVideoEncParam videoEncParam = DataManager.Instance.videoEncParams;
            TRTCNetworkQosParam qosParam = DataManager.Instance.qosParams;

            TRTCCloud.setVideoEncoderParam(ref videoEncParam);
            TRTCCloud.setNetworkQosParam(ref qosParam);
            // Mic capture starts last, with the audio quality from DataManager.
            TRTCCloud.startLocalAudio(DataManager.Instance.TRTCAudioQuality);
        }

        /// <summary>
        /// 获取本地设备
        /// </summary>
        private void InitLocalDevice()
        {
            // Rebuilds all three device lists and the current-device fields from the SDK.
            GetCameraList();
            GetSpeakerList();
            GetMicList();
        }

        /// <summary>
        /// Copies the SDK collection into a new list, fills CurrentCamera from the SDK's current
        /// device when any camera exists, and releases the collection.
        /// </summary>
        private void GetCameraList()
        {
            CameraList = new ObservableCollection<DeviceInfo>();
            ITRTCDeviceCollection collection = DeviceManager.getDevicesList(TRTCDeviceType.TRTCDeviceTypeCamera);
            CurrentCamera = new DeviceInfo();
            if (collection != null && collection.getCount() > 0)
            {

                ITRTCDeviceInfo deviceInfo = DeviceManager.getCurrentDevice(TRTCDeviceType.TRTCDeviceTypeCamera);
                CurrentCamera.DeviceId = deviceInfo.getDevicePID();
                CurrentCamera.DeviceName = deviceInfo.getDeviceName();

                for (uint i = 0; i < collection.getCount(); i++)
                {
                    DeviceInfo device = new DeviceInfo()
                    {
                        DeviceId = collection.getDevicePID(i),
                        DeviceName = collection.getDeviceName(i),
                    };
                    CameraList.Add(device);
                }
            }
            collection.release();
        }

        private void GetSpeakerList()
        {
            SpeakerList = new ObservableCollection<DeviceInfo>();
            ITRTCDeviceCollection collection = DeviceManager.getDevicesList(TRTCDeviceType.TRTCDeviceTypeSpeaker);
            CurrentSpeaker = new DeviceInfo();
            if (collection != null && collection.getCount() > 0)
            {
                ITRTCDeviceInfo deviceInfo = DeviceManager.getCurrentDevice(TRTCDeviceType.TRTCDeviceTypeSpeaker);
                CurrentSpeaker.DeviceId = deviceInfo.getDevicePID();
                CurrentSpeaker.DeviceName = deviceInfo.getDeviceName();
                for (uint i = 0; i < collection.getCount(); i++)
                {
                    DeviceInfo device = new DeviceInfo()
                    {
                        DeviceId = collection.getDevicePID(i),
                        DeviceName = collection.getDeviceName(i),
                    };
                    SpeakerList.Add(device);
                }
            }
            // Volume and mute are read back from the device after enumeration so the controls
            // match the system.
            SpeakerVolume = DeviceManager.getCurrentDeviceVolume(TRTCDeviceType.TRTCDeviceTypeSpeaker);
            IsMuteSpeaker = DeviceManager.getCurrentDeviceMute(TRTCDeviceType.TRTCDeviceTypeSpeaker);
            collection.release();
        }

        private void GetMicList()
        {
            MicList = new ObservableCollection<DeviceInfo>();

            ITRTCDeviceCollection collection = DeviceManager.getDevicesList(TRTCDeviceType.TRTCDeviceTypeMic);
            CurrentMic = new DeviceInfo();
            if (collection != null && collection.getCount() > 0)
            {
                ITRTCDeviceInfo deviceInfo = DeviceManager.getCurrentDevice(TRTCDeviceType.TRTCDeviceTypeMic);
                CurrentMic.DeviceId = deviceInfo.getDevicePID();
                CurrentMic.DeviceName = deviceInfo.getDeviceName();

                for (uint i = 0; i < collection.getCount(); i++)
                {
                    DeviceInfo device = new DeviceInfo()
                    {
                        DeviceId = collection.getDevicePID(i),
                        DeviceName = collection.getDeviceName(i),
                    };
                    MicList.Add(device);
                }
            }
            // Volume and mute are read back the same way for the microphone.
            MicVolume = DeviceManager.getCurrentDeviceVolume(TRTCDeviceType.TRTCDeviceTypeMic);
            IsMuteMic = DeviceManager.getCurrentDeviceMute(TRTCDeviceType.TRTCDeviceTypeMic);
            collection.release();
        }

        /// <summary>
        /// SDK callbacks can come off the UI thread, so the work is posted to the application
        /// dispatcher. Available video hides loading, presets the failure tip, records the user and
        /// builds the remote view.
        /// </summary>
        public void onUserVideoAvailable(string userId, bool available)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (available)
                {
                    IsLoading = false;

                    if (!IsCloseLive)
                    {
                        TipText = "直播加载失败，请检查网络后重试";
                        TipImage = R.Get<BitmapFrame>("直播.提示_直播失败");
                    }
                    // Stored for Refresh and Expander.
                    RemoteUserId = userId;
                    TRTCCloud.startRemoteView(userId, TRTCVideoStreamType.TRTCVideoStreamTypeBig, IntPtr.Zero);
                    AddCustomVideoView(userId);
                }
                else
                {
                    // When the video goes away, loading shows again unless the live has closed.
                    IsLoading = IsCloseLive ? false : true;
                    TRTCCloud.stopRemoteView(userId, TRTCVideoStreamType.TRTCVideoStreamTypeBig);
                    RemoveCustomVideoView();
                }
            }));
        }

        /// <summary>
        /// The screen-share sub stream is started or stopped on the SDK, but no view is created for
        /// it here.
        /// </summary>
        public void onUserSubStreamAvailable(string userId, bool available)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (available)
                {
                    TRTCCloud.startRemoteView(userId, TRTCVideoStreamType.TRTCVideoStreamTypeSub, IntPtr.Zero);
                }
                else
                {
                    TRTCCloud.stopRemoteView(userId, TRTCVideoStreamType.TRTCVideoStreamTypeSub);
                }
            }));
        }

        /// <summary>
        /// 连麦直播画面
        /// </summary>
        /// <param name="userId"></param>
        private void AddCustomVideoView(string userId)
        {
            // A new view each time, registered for the user's big stream and sized to the
            // container's current actual size, which is why Expander rebuilds it after layout
            // changes.
            videoView = new TXLiteAVVideoView();
            videoView.RegEngine(userId, TRTCVideoStreamType.TRTCVideoStreamTypeBig, TRTCCloud, false);
            videoView.SetRenderMode(DataManager.Instance.videoFillMode);
            videoView.Width = LiveWindow.VideoContainer.ActualWidth;
            videoView.Height = LiveWindow.VideoContainer.ActualHeight;
            LiteAVVideoView = videoView;
        }
        /// <summary>
        /// 添加本地摄像头视频画面
        /// </summary>
        private void AddCameraVideoView()
        {
            cameraView = new TXLiteAVVideoView();
            // An empty user id registers this view for the local camera.
            cameraView.RegEngine("", TRTCVideoStreamType.TRTCVideoStreamTypeBig, TRTCCloud, false);
            cameraView.SetRenderMode(DataManager.Instance.videoFillMode);
            cameraView.Width = 200;
            cameraView.Height = 200;
            CameraVideoView = cameraView;
        }

        /// <summary>
        /// 移除本地摄像头视频画面
        /// </summary>
        private void RemoveCameraVideoView()
        {
            if (cameraView != null)
            {
                cameraView.RemoveEngine(TRTCCloud);
            }
        }
        /// <summary>
        /// 移除视频
        /// </summary>
        private void RemoveCustomVideoView()
        {
            if (videoView != null)
            {
                videoView.RemoveEngine(TRTCCloud);
            }
        }

        /// <summary>
        /// TRTC退出直播间操作
        /// </summary>
        public void TRTCExitRoom()
        {
            // Uninit removes the callback before the room exit, so SDK callbacks from the exit no
            // longer reach this object.
            Uninit();
            TRTCCloud.exitRoom();
        }

        /// <summary>
        /// 销毁
        /// </summary>
        private void Uninit()
        {
            // Releases the remote view, unregisters every view, then mutes and stops all audio and
            // video and clears the callback, log callback and mix config on the SDK.
            if (videoView != null)
            {
                videoView.RemoveEngine(TRTCCloud);
                videoView.Dispose();
            }
            TXLiteAVVideoView.RemoveAllRegEngine();
            if (TRTCCloud != null)
            {
                TRTCCloud.stopLocalAudio();
                TRTCCloud.muteAllRemoteAudio(true);
                TRTCCloud.muteLocalAudio(true);
                TRTCCloud.muteLocalVideo(true);
                TRTCCloud.removeCallback(this);
                TRTCCloud.setLogCallback((ITRTCLogCallback)null);
                TRTCCloud.setMixTranscodingConfig((TRTCTranscodingConfig)null);
            }
        }
        #endregion
        #region Delegate回调

        /// <summary>
        /// Start failures re-enumerate the affected device on the UI thread, up to three times
        /// until the current device is non-null; if it is still null, a warning shows and the
        /// control is disabled.
        /// </summary>
        public void onError(TXLiteAVError errCode, string errMsg, IntPtr arg)
        {
            Log.Error(string.Format("errCode : {0}, errMsg : {1}, arg = {2}", errCode, errMsg, arg));
            if (errCode == TXLiteAVError.ERR_MIC_START_FAIL)//麦克风权限出现问题，请检查!
            {
                for (int i = 3; i > 0; i--)
                {
                    Dispatcher.Invoke(() =>
                    {
                        GetMicList();
                    });

                    if (CurrentMic != null)
                        break;
                }
                if (CurrentMic == null)
                {
                    ShowMessage(MsgType.Warn, "麦克风打开失败，请检查本地电脑设备!");
                    Dispatcher.Invoke(() =>
                    {
                        IsMicEnabled = false;
                    });
                }
            }
            else if (errCode == TXLiteAVError.ERR_CAMERA_START_FAIL)//摄像头权限出现问题，请检查!
            {
                for (int i = 3; i > 0; i--)
                {
                    Dispatcher.Invoke(() =>
                    {
                        GetCameraList();
                    });

                    if (CurrentCamera != null)
                        break;
                }
                if (CurrentCamera == null)
                {
                    ShowMessage(MsgType.Warn, "摄像头打开失败，请检查本地电脑设备!");
                    Dispatcher.Invoke(() =>
                    {
                    });
                }
            }
            else if (errCode == TXLiteAVError.ERR_SPEAKER_START_FAIL)
            {
                for (int i = 3; i > 0; i--)
                {
                    Dispatcher.Invoke(() =>
                    {
                        GetSpeakerList();
                    });

                    if (CurrentSpeaker != null)
                        break;
                }
                if (CurrentSpeaker == null)
                {
                    ShowMessage(MsgType.Warn, "扬声器打开失败，请检查本地电脑设备!");
                    Dispatcher.Invoke(() =>
                    {
                        IsSpeakerEnabled = false;
                    });
                }
            }
        }

        /// <summary>
        /// Missing-device warnings follow the same retry pattern as onError, showing the device
        /// error dialog instead.
        /// </summary>
        public void onWarning(TXLiteAVWarning warningCode, string warningMsg, IntPtr arg)
        {
            Log.Warn(string.Format("warningCode : {0}, warningMsg : {1}, arg = {2}", warningCode, warningMsg, arg));
            if (warningCode == TXLiteAVWarning.WARNING_MICROPHONE_DEVICE_EMPTY)
            {
                for (int i = 3; i > 0; i--)
                {
                    Dispatcher.Invoke(() =>
                    {
                        GetMicList();
                    });

                    if (CurrentMic != null)
                        break;
                }
                if (CurrentMic == null)
                {
                    ShowMessage(MsgType.DeviceError, "麦克风");
                    Dispatcher.Invoke(() =>
                    {
                        IsMicEnabled = false;
                    });
                }
            }
            else if (warningCode == TXLiteAVWarning.WARNING_CAMERA_DEVICE_EMPTY)
            {
                for (int i = 3; i > 0; i--)
                {
                    Dispatcher.Invoke(() =>
                    {
                        GetCameraList();
                    });
                    if (CurrentCamera != null)
                        break;
                }
                if (CurrentCamera == null)
                {
                    ShowMessage(MsgType.DeviceError, "摄像头");
                    Dispatcher.Invoke(() =>
                    {
                    });
                }
            }
            else if (warningCode == TXLiteAVWarning.WARNING_SPEAKER_DEVICE_EMPTY)
            {
                for (int i = 3; i > 0; i--)
                {
                    Dispatcher.Invoke(() =>
                    {
                        GetSpeakerList();
                    });

                    if (CurrentSpeaker != null)
                        break;
                }
                if (CurrentSpeaker == null)
                {
                    ShowMessage(MsgType.DeviceError, "扬声器");
                    Dispatcher.Invoke(() =>
                    {
                        IsSpeakerEnabled = false;
                    });
                }
            }
        }

        /// <summary>
        /// A non-negative result means entry succeeded, and local audio and video are unmuted. A
        /// negative result shows a retry warning.
        /// </summary>
        public void onEnterRoom(int result)
        {
            Dispatcher.Invoke(() =>
            {
                if (result >= 0)
                {
                    //enter success
                    TRTCCloud.muteLocalAudio(false);
                    TRTCCloud.muteLocalVideo(false);
                }
                else
                {
                    //enter failed
                    ShowMessage(MsgType.Warn, "进入直播间失败，请重试!");
                }
            });
        }

        /// <summary>
        /// The empty handlers below only satisfy ITRTCCloudCallback; those events need no action
        /// here.
        /// </summary>
        public void onStartPublishing(int errCode, string errMsg)
        {

        }

        public void onStopPublishing(int errCode, string errMsg)
        {

        }

        public void onExitRoom(int reason)
        {

        }

        public void onSwitchRole(TXLiteAVError errCode, string errMsg)
        {

        }
        public void onConnectOtherRoom(string userId, TXLiteAVError errCode, string errMsg)
        {

        }

        public void onDisconnectOtherRoom(TXLiteAVError errCode, string errMsg)
        {

        }

        public void onUserEnter(string userId)
        {

        }

        public void onUserExit(string userId, int reason)
        {

        }

        public void onRemoteUserEnterRoom(string userId)
        {

        }

        public void onRemoteUserLeaveRoom(string userId, int reason)
        {

        }

        public void onUserAudioAvailable(string userId, bool available)
        {

        }

        public void onFirstVideoFrame(string userId, TRTCVideoStreamType streamType, int width, int height)
        {

        }

        public void onCapturedAudioFrame(TRTCAudioFrame frame)
        {

        }

        public void onPlayAudioFrame(TRTCAudioFrame frame, string userId)
        {

        }

        public void onMixedPlayAudioFrame(TRTCAudioFrame frame)
        {

        }

        public void onFirstAudioFrame(string userId)
        {

        }

        public void onSendFirstLocalVideoFrame(TRTCVideoStreamType streamType)
        {

        }

        public void onSendFirstLocalAudioFrame()
        {

        }

        public void onNetworkQuality(TRTCQualityInfo localQuality, TRTCQualityInfo[] remoteQuality, uint remoteQualityCount)
        {

        }

        public void onStatistics(TRTCStatistics statis)
        {

        }

        /// <summary>
        /// Connection events re-run the speed test so the quality label follows the link state.
        /// </summary>
        public void onConnectionLost()
        {
            startSpeedTest();
            Toast.Show("连接已中断");
        }

        public void onTryToReconnect()
        {
            startSpeedTest();
            Toast.Show("直播连接已断开，请检查网络，请重试");
        }

        /// <summary>
        /// After recovery, Refresh runs on the UI thread to bring the stream back.
        /// </summary>
        public void onConnectionRecovery()
        {
            startSpeedTest();
            Toast.Show("连接已恢复");

            Dispatcher.Invoke(() =>
            {
                Refresh();
            });

        }

        /// <summary>
        /// Measures now and once more three minutes later; it does not repeat after that.
        /// </summary>
        private async void startSpeedTest()
        {
            TRTCCloud.startSpeedTest(DataManager.Instance.SDKAppId, DataManager.Instance.userId, DataManager.Instance.UserSig);
            await Task.Delay(TimeSpan.FromMinutes(3)).ConfigureAwait(false);
            TRTCCloud.startSpeedTest(DataManager.Instance.SDKAppId, DataManager.Instance.userId, DataManager.Instance.UserSig);
        }
        /// <summary>
        /// Maps quality to the label and converts the downstream loss ratio to a percentage; for
        /// example, 0.0345 gives 3.45.
        /// </summary>
        public void onSpeedTest(TRTCSpeedTestResult currentResult, uint finishedCount, uint totalCount)
        {
            switch (currentResult?.quality)
            {
                case TRTCQuality.TRTCQuality_Excellent:
                case TRTCQuality.TRTCQuality_Good:
                    NetWorkQuality = "良好";
                    break;
                case TRTCQuality.TRTCQuality_Poor:
                case TRTCQuality.TRTCQuality_Bad:
                    NetWorkQuality = "一般";
                    break;
                case TRTCQuality.TRTCQuality_Vbad:
                    NetWorkQuality = "差";
                    break;
                case TRTCQuality.TRTCQuality_Down:
                    NetWorkQuality = "无网络";
                    break;
            }
            LossRate = Math.Round((currentResult.downLostRate * 100), 2);
        }

        public void onCameraDidReady()
        {

        }

        public void onMicDidReady()
        {

        }

        public void onUserVoiceVolume(TRTCVolumeInfo[] userVolumes, uint userVolumesCount, uint totalVolume)
        {

        }

        /// <summary>
        /// Shows a toast for each add or remove, logs the change, then re-enumerates that device
        /// type on the UI thread and presets the first entry as the popup choice.
        /// </summary>
        public void onDeviceChange(string deviceId, TRTCDeviceType type, TRTCDeviceState state)
        {

            if (type is TRTCDeviceType.TRTCDeviceTypeSpeaker)
            {
                if (state is TRTCDeviceState.TRTCDeviceStateAdd)
                {
                    Toast.Show("检测到扬声器增加");
                }
                else if (state is TRTCDeviceState.TRTCDeviceStateRemove)
                {
                    Toast.Show("检测到扬声器减少");
                }
            }
            else if (type is TRTCDeviceType.TRTCDeviceTypeMic)
            {
                if (state is TRTCDeviceState.TRTCDeviceStateAdd)
                {
                    Toast.Show("检测到麦克风增加");
                }
                else if (state is TRTCDeviceState.TRTCDeviceStateRemove)
                {
                    Toast.Show("检测到麦克风减少");
                }
            }
            else if (type is TRTCDeviceType.TRTCDeviceTypeCamera)
            {
                if (state is TRTCDeviceState.TRTCDeviceStateAdd)
                {
                    Toast.Show("检测到摄像头增加");
                }
                else if (state is TRTCDeviceState.TRTCDeviceStateRemove)
                {
                    Toast.Show("检测到摄像头减少");
                }
            }

            Log.Info(string.Format("onDeviceChange : deviceId = {0}, type = {1}, state = {2}", deviceId, type, state));
            if (type is TRTCDeviceType.TRTCDeviceTypeCamera)
            {
                Dispatcher.Invoke(() =>
                {
                    GetCameraList();
                    // Only the pending popup choice changes; the device in use changes when
                    // SettingConfirm runs.
                    SelectedCamera = CameraList.FirstOrDefault();
                });
            }
            else if (type is TRTCDeviceType.TRTCDeviceTypeMic)
            {
                Dispatcher.Invoke(() =>
                {
                    GetMicList();
                    SelectedMic = MicList.FirstOrDefault();
                });
            }
            else if (type is TRTCDeviceType.TRTCDeviceTypeSpeaker)
            {
                Dispatcher.Invoke(() =>
                {
                    GetSpeakerList();
                    SelectedSpeaker = SpeakerList.FirstOrDefault();
                });
            }
        }

        /// <summary>
        /// The level shows only while the caption says a test is running; callbacks that arrive
        /// after the test stops write 0.
        /// </summary>
        public void onTestMicVolume(uint volume)
        {
            if (MicBtnName is "停止测试")
            {
                MicTestVolume = volume;
            }
            else
            {
                MicTestVolume = 0;
            }
        }

        /// <summary>
        /// The same caption check for the speaker test meter.
        /// </summary>
        public void onTestSpeakerVolume(uint volume)
        {
            if (SpeakerBtnName is "停止测试")
            {
                SpeakerTestVolume = volume;
            }
            else
            {
                SpeakerTestVolume = 0;
            }
        }

        public void onRecvCustomCmdMsg(String userId, int cmdID, uint seq, Byte[] msg, uint msgSize)
        {

        }

        public void onMissCustomCmdMsg(String userId, int cmdId, int errCode, int missed)
        {

        }

        public void onRecvSEIMsg(String userId, Byte[] message, uint msgSize)
        {

        }

        public void onStartPublishCDNStream(int errCode, string errMsg)
        {

        }

        public void onStopPublishCDNStream(int errCode, string errMsg)
        {

        }


        public void onSetMixTranscodingConfig(int errCode, string errMsg)
        {

        }

        public void onScreenCaptureCovered()
        {

        }

        public void onScreenCaptureStarted()
        {

        }

        public void onScreenCapturePaused(int reason)
        {

        }

        public void onScreenCaptureResumed(int reason)
        {

        }

        public void onScreenCaptureStoped(int reason)
        {

        }

        public void onPlayBGMBegin(TXLiteAVError errCode)
        {

        }

        public void onPlayBGMProgress(uint progressMS, uint durationMS)
        {

        }

        public void onPlayBGMComplete(TXLiteAVError errCode)
        {

        }

        public void onAudioEffectFinished(int effectId, int code)
        {

        }

        public void onSwitchRoom(TXLiteAVError errCode, string errMsg)
        {

        }


        public void onAudioDeviceCaptureVolumeChanged(uint volume, bool muted)
        {

        }

        /// <summary>
        /// Keeps the bound speaker controls in step with system playout changes, on the UI thread.
        /// </summary>
        public void onAudioDevicePlayoutVolumeChanged(uint volume, bool muted)
        {
            Dispatcher.Invoke(() =>
            {
                SpeakerVolume = volume;
                IsMuteSpeaker = muted;
            });
        }
        #endregion
        #region Controller回调
        /// <summary>
        /// 播放器出现异常
        /// </summary>
        /// <param name="detail"></param>
        internal void OnPlayerError(Object detail)
        {
            // Hiding the player lets WaitRefresh or the refresh button bring it back.
            IsShowLive = false;
            Log.Info("播放视频出现异常：" + detail?.ToString());
        }

        /// <summary>
        /// The view must call this before any script reaches the page; a later call replaces the
        /// delegate.
        /// </summary>
        internal void RegisterExecuteScript(Action<string> executeScriptAsync)
        {
            this.executeScriptAsync = executeScriptAsync;
        }

        #endregion
    }
}
