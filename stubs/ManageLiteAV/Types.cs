// Stand-in for ManageLiteAV (Tencent TRTC / LiteAV .NET wrapper): the parameter and result types the project names, with only the fields it reads or writes. Types it only passes through callbacks carry no fields.
namespace ManageLiteAV
{
    /// <summary>What <see cref="ITRTCCloud.enterRoom"/> is given.</summary>
    public class TRTCParams
    {
        public uint sdkAppId;
        public uint roomId;
        public string strRoomId;
        public string userId;
        public string userSig;
        public TRTCRoleType role;
        public string privateMapKey;
        public string businessInfo;
    }

    /// <summary>Video encoder settings; the project only creates and passes it.</summary>
    public class TRTCVideoEncParam
    {
    }

    /// <summary>Network quality-of-service settings; the project only creates and passes it.</summary>
    public class TRTCNetworkQosParam
    {
    }

    /// <summary>Stream mixing settings; the project only passes null.</summary>
    public class TRTCTranscodingConfig
    {
    }

    /// <summary>One speed-test result.</summary>
    public class TRTCSpeedTestResult
    {
        public TRTCQuality quality;

        /// <summary>Downstream packet loss as a fraction, 0 to 1.</summary>
        public float downLostRate;
    }

    public class TRTCQualityInfo
    {
    }

    public class TRTCStatistics
    {
    }

    public class TRTCVolumeInfo
    {
    }

    public class TRTCAudioFrame
    {
    }
}
