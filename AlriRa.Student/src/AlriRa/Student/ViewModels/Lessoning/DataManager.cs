/*
 * Holds one process-wide set of TRTC settings and credentials. The single instance takes the
 * shared TRTC cloud object, and Upgrade copies connection credentials from a TRTCInfo. IsHaveInfo
 * checks the credentials needed to enter a room. Dispose and the finalizer both run the same
 * cleanup, which destroys the shared cloud instance.
 */
using System;
using AlriRa.Student.Models.Lessoning;
using ManageLiteAV;

namespace AlriRa.Student.ViewModels.Lessoning
{
    internal class DataManager : IDisposable
    {
        public TRTCRoleType roleType { get; set; } = TRTCRoleType.TRTCRoleAudience;
        public TRTCAudioQuality TRTCAudioQuality { get; set; } = TRTCAudioQuality.TRTCAudioQualityDefault;
        public ITRTCCloud trtcCloud { get; private set; }

        /// <summary>
        /// The constructor is private, so Instance is the only way to get an object. Construction
        /// starts with fresh encoder and network QoS parameter objects.
        /// </summary>
        private DataManager()
        {
            trtcCloud = ITRTCCloud.getTRTCShareInstance();
            videoEncParams = new TRTCVideoEncParam();
            qosParams = new TRTCNetworkQosParam();
        }


        #region Disposable

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        public void Upgrade(TRTCInfo info)
        {
            // Only credentials are copied, so userName and roomId keep their earlier values.
            // UserSig takes the info's UserSign.
            SDKAppId = info.SDKAppId;
            userId = info.UserId;
            UserSig = info.UserSign;
            AppId = info.AppId;
            BizId = info.BizId;
        }

        private bool disposed;

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag turns later calls into no-ops, so the shared instance is destroyed
            // at most once.
            if (!disposed)
            {
                if (trtcCloud != null)
                {
                    ITRTCCloud.destroyTRTCShareInstance();
                    trtcCloud.Dispose();
                    trtcCloud = null;
                }

                disposed = true;
            }
        }

        ~DataManager()
        {
            Dispose(false);
        }

        #endregion

        public bool IsHaveInfo()
        {
            // AppId and BizId are not checked. A non-empty userId and UserSig with SDKAppId 0
            // still returns false.
            return !string.IsNullOrEmpty(userId) && SDKAppId != 0 && !string.IsNullOrEmpty(UserSig);
        }

        public string userName { get; set; }
        public bool IsJustEnter { get; set; }
        public string userId { get; set; }
        public string roomId { get; set; }
        public uint SDKAppId { get; set; }
        public string UserSig { get; set; }
        public int AppId { get; set; }
        public int BizId { get; set; }

        public TRTCVideoEncParam videoEncParams { get; set; }

        public TRTCNetworkQosParam qosParams { get; set; }

        public TRTCAppScene appScene { get; set; }

        public TRTCVideoFillMode videoFillMode { get; set; }

        public bool pushSmallVideo { get; set; }

        public bool playSmallVideo { get; set; }

        public TRTCVideoRotation videoRotation { get; set; }

        public bool isLocalVideoMirror { get; set; }

        public bool isRemoteVideoMirror { get; set; }

        public bool isMixTranscoding { get; set; }

        public uint micVolume { get; set; }

        public uint speakerVolume { get; set; }

        public bool isShowVolume { get; set; }

        public bool isOpenBeauty { get; set; }

        public TRTCBeautyStyle beautyStyle { get; set; }

        public uint beauty { get; set; }

        public uint white { get; set; }

        public uint ruddiness { get; set; }

        /// <summary>
        /// The Lazy's Value is read during static initialization, so the instance is built when the
        /// type initializes rather than on first use of Instance.
        /// </summary>
        public static DataManager Instance = new Lazy<DataManager>(() => new DataManager()).Value;
    }
}
