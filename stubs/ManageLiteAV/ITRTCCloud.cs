// Stand-in for ManageLiteAV (Tencent TRTC / LiteAV .NET wrapper): ITRTCCloud, a device-less engine. enterRoom answers onEnterRoom with the elapsed milliseconds, exitRoom answers onExitRoom(0); every other call only returns (a speed test reports no result). Callbacks arrive in call order on a background thread.
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace ManageLiteAV
{
    /// <summary>The audio/video engine, one shared instance per process.</summary>
    public interface ITRTCCloud : IDisposable
    {
        private static readonly object sharedGate = new();
        private static ITRTCCloud shared;

        /// <summary>The shared engine, created on first use and after <see cref="destroyTRTCShareInstance"/>.</summary>
        static ITRTCCloud getTRTCShareInstance()
        {
            lock (sharedGate)
            {
                return shared ??= new StandInTRTCCloud();
            }
        }

        /// <summary>Disposes the shared engine; the next <see cref="getTRTCShareInstance"/> makes a new one.</summary>
        static void destroyTRTCShareInstance()
        {
            ITRTCCloud old;
            lock (sharedGate)
            {
                old = shared;
                shared = null;
            }
            old?.Dispose();
        }

        void addCallback(ITRTCCloudCallback callback);

        void removeCallback(ITRTCCloudCallback callback);

        void setLogCallback(ITRTCLogCallback callback);

        ITXDeviceManager getDeviceManager();

        void enterRoom(ref TRTCParams param, TRTCAppScene scene);

        void exitRoom();

        void enableAudioVolumeEvaluation(uint interval);

        void callExperimentalAPI(string jsonStr);

        void setVideoEncoderParam(ref TRTCVideoEncParam param);

        void setNetworkQosParam(ref TRTCNetworkQosParam param);

        void startLocalAudio(TRTCAudioQuality quality);

        void stopLocalAudio();

        void startLocalPreview(IntPtr rendHwnd);

        void stopLocalPreview();

        void startRemoteView(string userId, TRTCVideoStreamType streamType, IntPtr rendHwnd);

        void stopRemoteView(string userId, TRTCVideoStreamType streamType);

        void muteLocalAudio(bool mute);

        void muteLocalVideo(bool mute);

        void muteAllRemoteAudio(bool mute);

        void setMixTranscodingConfig(TRTCTranscodingConfig config);

        void startSpeedTest(uint sdkAppId, string userId, string userSig);
    }

    internal sealed class StandInTRTCCloud : ITRTCCloud
    {
        private readonly List<ITRTCCloudCallback> callbacks = new();
        private readonly StandInDeviceManager deviceManager = new();
        private readonly object queueGate = new();
        private Task queue = Task.CompletedTask;
        private bool disposed;

        public void addCallback(ITRTCCloudCallback callback)
        {
            if (callback is null)
            {
                return;
            }
            lock (callbacks)
            {
                if (!callbacks.Contains(callback))
                {
                    callbacks.Add(callback);
                }
            }
        }

        public void removeCallback(ITRTCCloudCallback callback)
        {
            lock (callbacks)
            {
                callbacks.Remove(callback);
            }
        }

        public void setLogCallback(ITRTCLogCallback callback)
        {
        }

        public ITXDeviceManager getDeviceManager() => deviceManager;

        public void enterRoom(ref TRTCParams param, TRTCAppScene scene)
        {
            var watch = Stopwatch.StartNew();
            // Entry always succeeds here with at least 1 ms. The real engine passes a negative
            // error code to onEnterRoom when entering fails.
            Post(callback => callback.onEnterRoom((int)Math.Max(1L, watch.ElapsedMilliseconds)));
        }

        public void exitRoom() => Post(callback => callback.onExitRoom(0));

        public void enableAudioVolumeEvaluation(uint interval)
        {
        }

        public void callExperimentalAPI(string jsonStr)
        {
        }

        public void setVideoEncoderParam(ref TRTCVideoEncParam param)
        {
        }

        public void setNetworkQosParam(ref TRTCNetworkQosParam param)
        {
        }

        public void startLocalAudio(TRTCAudioQuality quality)
        {
        }

        public void stopLocalAudio()
        {
        }

        /// <summary>
        /// Draws nothing; the real engine renders the local camera into the given window handle.
        /// </summary>
        public void startLocalPreview(IntPtr rendHwnd)
        {
        }

        public void stopLocalPreview()
        {
        }

        public void startRemoteView(string userId, TRTCVideoStreamType streamType, IntPtr rendHwnd)
        {
        }

        public void stopRemoteView(string userId, TRTCVideoStreamType streamType)
        {
        }

        public void muteLocalAudio(bool mute)
        {
        }

        public void muteLocalVideo(bool mute)
        {
        }

        public void muteAllRemoteAudio(bool mute)
        {
        }

        public void setMixTranscodingConfig(TRTCTranscodingConfig config)
        {
        }

        /// <summary>Measures nothing, so reports no result.</summary>
        public void startSpeedTest(uint sdkAppId, string userId, string userSig)
        {
        }

        public void Dispose()
        {
            lock (callbacks)
            {
                disposed = true;
                callbacks.Clear();
            }
        }

        /// <summary>Queues one notification for every callback registered when it runs; a throwing callback does not stop the others.</summary>
        private void Post(Action<ITRTCCloudCallback> notify)
        {
            lock (queueGate)
            {
                queue = queue.ContinueWith(_ =>
                {
                    ITRTCCloudCallback[] targets;
                    lock (callbacks)
                    {
                        if (disposed)
                        {
                            return;
                        }
                        targets = callbacks.ToArray();
                    }
                    foreach (ITRTCCloudCallback callback in targets)
                    {
                        try
                        {
                            notify(callback);
                        }
                        catch (Exception exception)
                        {
                            Trace.TraceError($"ManageLiteAV stand-in: a callback threw: {exception}");
                        }
                    }
                }, TaskScheduler.Default);
            }
        }
    }
}
