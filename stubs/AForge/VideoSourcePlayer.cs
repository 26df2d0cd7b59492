// Stand-in for AForge's WPF video player: VideoSourcePlayer as a plain WPF Control that starts and stops its IVideoSource; it draws no frames.
using System.Windows.Controls;
using AForge.Video;

namespace AForge.Windows.Controls
{
    /// <summary>Shows the frames of <see cref="VideoSource"/>; here an empty area.</summary>
    public class VideoSourcePlayer : Control
    {
        private IVideoSource videoSource;

        /// <summary>The source shown. Setting it asks the previous source to stop and starts the new one.</summary>
        public IVideoSource VideoSource
        {
            get => videoSource;
            set
            {
                if (ReferenceEquals(videoSource, value))
                {
                    return;
                }
                videoSource?.SignalToStop();
                videoSource = value;
                videoSource?.Start();
            }
        }

        /// <summary>Asks the current source to stop; the source stays assigned.</summary>
        public void SignalToStop()
        {
            videoSource?.SignalToStop();
        }
    }
}
