// Stand-in for ManageLiteAV (Tencent TRTC / LiteAV .NET wrapper): the callback interfaces, with exactly the methods and signatures the project's view model implements.
namespace ManageLiteAV
{
    /// <summary>Engine events, delivered to every callback added with <see cref="ITRTCCloud.addCallback"/>.</summary>
    public interface ITRTCCloudCallback
    {
        void onError(TXLiteAVError errCode, string errMsg, IntPtr arg);
        void onWarning(TXLiteAVWarning warningCode, string warningMsg, IntPtr arg);
        void onEnterRoom(int result);
        void onExitRoom(int reason);
        void onSwitchRole(TXLiteAVError errCode, string errMsg);
        void onConnectOtherRoom(string userId, TXLiteAVError errCode, string errMsg);
        void onDisconnectOtherRoom(TXLiteAVError errCode, string errMsg);
        void onSwitchRoom(TXLiteAVError errCode, string errMsg);
        void onUserEnter(string userId);
        void onUserExit(string userId, int reason);
        void onRemoteUserEnterRoom(string userId);
        void onRemoteUserLeaveRoom(string userId, int reason);
        void onUserVideoAvailable(string userId, bool available);
        void onUserSubStreamAvailable(string userId, bool available);
        void onUserAudioAvailable(string userId, bool available);
        void onFirstVideoFrame(string userId, TRTCVideoStreamType streamType, int width, int height);
        void onFirstAudioFrame(string userId);
        void onSendFirstLocalVideoFrame(TRTCVideoStreamType streamType);
        void onSendFirstLocalAudioFrame();
        void onCapturedAudioFrame(TRTCAudioFrame frame);
        void onPlayAudioFrame(TRTCAudioFrame frame, string userId);
        void onMixedPlayAudioFrame(TRTCAudioFrame frame);
        void onNetworkQuality(TRTCQualityInfo localQuality, TRTCQualityInfo[] remoteQuality, uint remoteQualityCount);
        void onStatistics(TRTCStatistics statis);
        void onConnectionLost();
        void onTryToReconnect();
        void onConnectionRecovery();
        void onSpeedTest(TRTCSpeedTestResult currentResult, uint finishedCount, uint totalCount);
        void onCameraDidReady();
        void onMicDidReady();
        void onUserVoiceVolume(TRTCVolumeInfo[] userVolumes, uint userVolumesCount, uint totalVolume);
        void onDeviceChange(string deviceId, TRTCDeviceType type, TRTCDeviceState state);
        void onTestMicVolume(uint volume);
        void onTestSpeakerVolume(uint volume);
        void onAudioDeviceCaptureVolumeChanged(uint volume, bool muted);
        void onAudioDevicePlayoutVolumeChanged(uint volume, bool muted);
        void onRecvCustomCmdMsg(string userId, int cmdID, uint seq, byte[] msg, uint msgSize);
        void onMissCustomCmdMsg(string userId, int cmdId, int errCode, int missed);
        void onRecvSEIMsg(string userId, byte[] message, uint msgSize);
        void onStartPublishing(int errCode, string errMsg);
        void onStopPublishing(int errCode, string errMsg);
        void onStartPublishCDNStream(int errCode, string errMsg);
        void onStopPublishCDNStream(int errCode, string errMsg);
        void onSetMixTranscodingConfig(int errCode, string errMsg);
        void onScreenCaptureCovered();
        void onScreenCaptureStarted();
        void onScreenCapturePaused(int reason);
        void onScreenCaptureResumed(int reason);
        void onScreenCaptureStoped(int reason);
        void onPlayBGMBegin(TXLiteAVError errCode);
        void onPlayBGMProgress(uint progressMS, uint durationMS);
        void onPlayBGMComplete(TXLiteAVError errCode);
        void onAudioEffectFinished(int effectId, int code);
    }

    /// <summary>Receiver of the engine's log; the project only ever clears it with null.</summary>
    public interface ITRTCLogCallback
    {
    }
}
