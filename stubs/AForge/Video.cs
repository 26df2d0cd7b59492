// Stand-in for AForge.Video: IVideoSource, the contract of a frame source; no capture, no frames.
namespace AForge.Video
{
    /// <summary>A source of video frames.</summary>
    public interface IVideoSource
    {
        /// <summary>What the source reads from; for a capture device, its moniker string.</summary>
        string Source { get; }

        /// <summary>Starts reading frames.</summary>
        void Start();

        /// <summary>Asks the source to stop without waiting for it.</summary>
        void SignalToStop();
    }
}
