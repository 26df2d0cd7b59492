/*
 * Shows live video from a camera in the sketchpad and keeps it on a working device as USB hardware
 * comes and goes. While loaded, the control listens for USB arrival and removal, and each event,
 * plus the load itself, runs Capture. Capture keeps the current source if its device is still
 * listed and otherwise switches to the first video input device. The resolution chosen is the
 * capability whose frame size is nearest the control's rendered size.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using AForge.Video.DirectShow;
using Microsoft.Windows.Devices;

namespace AlriRa.Teacher.Views.Teaching.Sketchpad
{
    using Logger = global::AlriRa.Logger.Log<global::AlriRa.Logger.Default>;

    /// <summary>
    /// 火花白板摄像头子窗口
    /// </summary>
    public sealed class CameraGadgetView : AForge.Windows.Controls.VideoSourcePlayer
    {
        /// <summary>
        /// 初始化<see cref="CameraGadgetView"/>类的新实例
        /// </summary>
        public CameraGadgetView()
        {
            // Subscriptions are made on Loaded and undone on Unloaded, so notifications arrive
            // only while the control is in the visual tree and stay in matching pairs.
            Loaded += CameraGadgetView_Loaded;
            Unloaded += CameraGadgetView_Unloaded;
        }

        /// <summary>
        /// 初始化用户控件完成时，启用跟踪硬件设备动态改变
        /// </summary>
        private void CameraGadgetView_Loaded(object sender, RoutedEventArgs e)
        {
            DeviceNotification.Available += DeviceNotification_Available;
            DeviceNotification.Removed += DeviceNotification_Removed;
            // Capture runs after registration, so any device plugged in from here on triggers
            // another check.
            DeviceNotification.Register(DeviceInterfaces.USBDevice);
            Capture();
        }

        /// <summary>
        /// 用户控件进行清理工作时，关闭对硬件设备的动态跟踪
        /// </summary>
        private void CameraGadgetView_Unloaded(object sender, RoutedEventArgs e)
        {
            DeviceNotification.Available -= DeviceNotification_Available;
            DeviceNotification.Removed -= DeviceNotification_Removed;
            DeviceNotification.Unregister(DeviceInterfaces.USBDevice);
            // SignalToStop asks the current video source to stop without waiting for it to finish.
            SignalToStop();
        }

        /// <summary>
        /// 响应硬件设备可用事件
        /// </summary>
        private void DeviceNotification_Available(object sender, IBroadcast e)
        {
            Logger.Info("发现新的可用 USB 设备...");
            // Capture is not run inside the notification but started as a task with
            // App.UIScheduler. Any USB change, even an unrelated one, triggers a full re-check.
            Task.Factory.StartNew(Capture, App.UIScheduler);
        }

        /// <summary>
        /// 响应硬件设备被移除事件
        /// </summary>
        private void DeviceNotification_Removed(object sender, IBroadcast e)
        {
            Logger.Info("侦测到 USB 设备已被移除...");
            Task.Factory.StartNew(Capture, App.UIScheduler);
        }

        private void Capture()
        {
            var collection = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            // A new source is chosen only when none exists or its device is gone; otherwise the
            // hardware change is ignored.
            if (IsUnavailable(collection, VideoSource))
            {
                // Takes the first listed video input device; null means no camera is present,
                // which is only logged.
                var info = collection.FirstOrDefault();
                if (info is default(FilterInfo)) Logger.Info("未检测到可用的 Camera 设备！");
                else
                {
                    // The device is built from the moniker and given the resolution that best fits
                    // the control's current rendered size before it is assigned to the player.
                    VideoSource = SetVideoResolution(new(info.MonikerString), RenderSize.ToSize());
                    Logger.Info($"开始呈现“{info.Name}”内容...");
                }
            }
        }

        /// <summary>
        /// 指示当前视频信号源设备是否可用
        /// </summary>
        /// <param name="filters"><see cref="VideoCaptureDevice"/>集合</param>
        /// <param name="videoSource">当前视频的信号源</param>
        /// <returns>视频信号源设备不可用则返回 true，否则返回 false</returns>
        private static bool IsUnavailable(FilterInfoCollection filters, AForge.Video.IVideoSource videoSource)
        {
            // With no source yet, the method falls through and reports unavailable, so Capture
            // picks one.
            if (videoSource is not default(AForge.Video.IVideoSource))
            {
                var source = videoSource.Source;
                foreach (FilterInfo info in filters)
                {
                    // A source counts as present when its Source string exactly matches a listed
                    // device moniker.
                    if (string.Equals(info.MonikerString, source))
                    {
                        Logger.Info($"设备“{info.Name}”运转正常，忽略本次硬件设备改动...");
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 设置视频分辨率
        /// </summary>
        /// <param name="videoCaptureDevice">视频的摄像头设备</param>
        /// <param name="targetSize">视频渲染大小</param>
        /// <returns>视频分辨率包含在返回值中</returns>
        private static VideoCaptureDevice SetVideoResolution(VideoCaptureDevice videoCaptureDevice, System.Drawing.Size targetSize)
        {
            videoCaptureDevice.VideoResolution = GetVideoResolution(videoCaptureDevice.VideoCapabilities, targetSize);
            return videoCaptureDevice;
        }

        /// <summary>
        /// 获取视频分辨率
        /// </summary>
        /// <param name="videoCapabilities">视频支持的分辨率</param>
        /// <param name="targetSize">视频渲染大小</param>
        /// <returns>与视频渲染大小最接近的分辨率</returns>
        private static VideoCapabilities GetVideoResolution(VideoCapabilities[] videoCapabilities, System.Drawing.Size targetSize)
        {
            var comparables = new System.Collections.Generic.List<Comparable>();
            foreach (var videoCapability in videoCapabilities)
            {
                var size = videoCapability.FrameSize;
                // An exact frame-size match wins at once without ranking the rest.
                if (size == targetSize) return videoCapability;
                var difference = size - targetSize;
                // Distance is the Euclidean length of the size difference: target 800x600 against
                // 640x480 gives (-160, -120) and sqrt(25600 + 14400) = 200.
                comparables.Add(new(videoCapability, Math.Sqrt(Math.Pow(Math.Abs(difference.Width), 2) + Math.Pow(Math.Abs(difference.Height), 2))));
            }
            // Min orders the wrappers by distance, and the implicit conversion unwraps the closest
            // capability.
            return comparables.Min();
        }

        /// <summary>
        /// 可比较的
        /// </summary>
        private sealed class Comparable : IComparable<Comparable>
        {
            private readonly VideoCapabilities videoCapabilities;
            private readonly double difference;

            /// <summary>
            /// 初始化<see cref="CameraGadgetView.Comparable"/>类的新实例
            /// </summary>
            /// <param name="videoCapabilities">视频分辨率和平均最大帧速率</param>
            /// <param name="difference">差值</param>
            public Comparable(VideoCapabilities videoCapabilities, double difference)
            {
                this.videoCapabilities = videoCapabilities;
                this.difference = difference;
            }

            /// <summary>
            /// 将当前对象与同一类型的另一个对象进行比较
            /// </summary>
            /// <param name="other">一个与此对象进行比较的对象</param>
            /// <returns>一个值，该值指示要比较的对象的相对顺序</returns>
            int IComparable<Comparable>.CompareTo(Comparable other) => other.difference > difference ? -1 : other.difference == difference ? 0 : 1;

            public static implicit operator VideoCapabilities(Comparable d) => d.videoCapabilities;
        }
    }
}
