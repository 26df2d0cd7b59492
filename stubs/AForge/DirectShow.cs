// Stand-in for AForge.Video.DirectShow: device enumeration and capture devices on a machine with no cameras. Every device list is empty; a capture device built from a moniker has no capabilities and delivers no frames.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using AForge.Video;

namespace AForge.Video.DirectShow
{
    /// <summary>Device categories.</summary>
    public static class FilterCategory
    {
        /// <summary>The DirectShow video input device category (CLSID_VideoInputDeviceCategory).</summary>
        public static readonly Guid VideoInputDevice = new("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    /// <summary>One device: its display name and moniker string.</summary>
    public class FilterInfo
    {
        internal FilterInfo(string monikerString, string name)
        {
            MonikerString = monikerString;
            Name = name;
        }

        public string MonikerString { get; }

        public string Name { get; }
    }

    /// <summary>The devices of a category; always empty here.</summary>
    public class FilterInfoCollection : ReadOnlyCollection<FilterInfo>
    {
        public FilterInfoCollection(Guid category) : base(new List<FilterInfo>())
        {
        }
    }

    /// <summary>A frame size a device offers.</summary>
    public class VideoCapabilities
    {
        internal VideoCapabilities(System.Drawing.Size frameSize)
        {
            FrameSize = frameSize;
        }

        public System.Drawing.Size FrameSize { get; }
    }

    /// <summary>A capture device named by its moniker string; with no devices it offers no capabilities and never runs.</summary>
    public class VideoCaptureDevice : IVideoSource
    {
        public VideoCaptureDevice(string deviceMoniker)
        {
            Source = deviceMoniker;
        }

        public string Source { get; }

        /// <summary>The capability to capture at; any value, null included, is kept.</summary>
        public VideoCapabilities VideoResolution { get; set; }

        /// <summary>Empty: there is no device to ask.</summary>
        public VideoCapabilities[] VideoCapabilities { get; } = Array.Empty<VideoCapabilities>();

        public void Start()
        {
        }

        public void SignalToStop()
        {
        }
    }
}
