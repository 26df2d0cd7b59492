// Stand-in for ManageLiteAV (Tencent TRTC / LiteAV .NET wrapper): the enums the project names, with only the members it names. Values follow Tencent's published TRTC API documentation where known; the enums whose members the project never names are empty.
namespace ManageLiteAV
{
    public enum TRTCRoleType
    {
        TRTCRoleAnchor = 20,
        TRTCRoleAudience = 21,
    }

    public enum TRTCAppScene
    {
        TRTCAppSceneVideoCall = 0,
    }

    public enum TRTCAudioQuality
    {
        TRTCAudioQualityDefault = 2,
    }

    public enum TRTCVideoStreamType
    {
        TRTCVideoStreamTypeBig = 0,
        TRTCVideoStreamTypeSub = 2,
    }

    public enum TRTCDeviceType
    {
        TRTCDeviceTypeMic = 0,
        TRTCDeviceTypeSpeaker = 1,
        TRTCDeviceTypeCamera = 2,
    }

    public enum TRTCDeviceState
    {
        TRTCDeviceStateAdd = 0,
        TRTCDeviceStateRemove = 1,
    }

    public enum TRTCQuality
    {
        TRTCQuality_Excellent = 1,
        TRTCQuality_Good = 2,
        TRTCQuality_Poor = 3,
        TRTCQuality_Bad = 4,
        TRTCQuality_Vbad = 5,
        TRTCQuality_Down = 6,
    }

    public enum TXLiteAVError
    {
        ERR_CAMERA_START_FAIL = -1301,
        ERR_MIC_START_FAIL = -1302,
        ERR_SPEAKER_START_FAIL = -1321,
    }

    public enum TXLiteAVWarning
    {
        WARNING_CAMERA_DEVICE_EMPTY = 1111,
        WARNING_MICROPHONE_DEVICE_EMPTY = 1201,
        WARNING_SPEAKER_DEVICE_EMPTY = 1202,
    }

    /// <summary>Named by the project only as a type.</summary>
    public enum TRTCVideoFillMode
    {
    }

    /// <summary>Named by the project only as a type.</summary>
    public enum TRTCVideoRotation
    {
    }

    /// <summary>Named by the project only as a type.</summary>
    public enum TRTCBeautyStyle
    {
    }
}
