// Stand-in for ManageLiteAV (Tencent TRTC / LiteAV .NET wrapper): TXLiteAVVideoView, the WPF element a video stream is drawn in. With no engine it is a black area that records which stream it is registered for.
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace ManageLiteAV
{
    /// <summary>A black video area; it never shows frames.</summary>
    public class TXLiteAVVideoView : Border, IDisposable
    {
        private static readonly HashSet<TXLiteAVVideoView> registered = new();

        private ITRTCCloud engine;

        public TXLiteAVVideoView()
        {
            Background = Brushes.Black;
        }

        /// <summary>The user whose stream this view is registered for ("" for the local camera), or null.</summary>
        internal string UserId { get; private set; }

        internal TRTCVideoStreamType StreamType { get; private set; }

        internal TRTCVideoFillMode RenderMode { get; private set; }

        /// <summary>Registers this view for the <paramref name="type"/> stream of <paramref name="userId"/> on <paramref name="cloud"/>.</summary>
        public void RegEngine(string userId, TRTCVideoStreamType type, ITRTCCloud cloud, bool local)
        {
            ArgumentNullException.ThrowIfNull(cloud);
            (UserId, StreamType, engine) = (userId, type, cloud);
            lock (registered)
            {
                registered.Add(this);
            }
        }

        public void SetRenderMode(TRTCVideoFillMode mode)
        {
            RenderMode = mode;
        }

        /// <summary>Ends the registration with <paramref name="cloud"/>; does nothing for another engine.</summary>
        public void RemoveEngine(ITRTCCloud cloud)
        {
            if (engine is not null && ReferenceEquals(engine, cloud))
            {
                Unregister();
            }
        }

        /// <summary>Ends every view's registration.</summary>
        public static void RemoveAllRegEngine()
        {
            TXLiteAVVideoView[] views;
            lock (registered)
            {
                views = new TXLiteAVVideoView[registered.Count];
                registered.CopyTo(views);
            }
            foreach (TXLiteAVVideoView view in views)
            {
                view.Unregister();
            }
        }

        public void Dispose()
        {
            Unregister();
            GC.SuppressFinalize(this);
        }

        private void Unregister()
        {
            engine = null;
            UserId = null;
            lock (registered)
            {
                registered.Remove(this);
            }
        }
    }
}
