// Stand-in for ManageLiteAV (Tencent TRTC / LiteAV .NET wrapper): the device manager and device list types of a machine with no cameras, microphones or speakers. Lists are empty; settings are remembered and read back.
using System.Collections.Generic;

namespace ManageLiteAV
{
    /// <summary>One device.</summary>
    public interface ITRTCDeviceInfo
    {
        string getDeviceName();

        string getDevicePID();
    }

    /// <summary>A list of devices; call <see cref="release"/> when done.</summary>
    public interface ITRTCDeviceCollection
    {
        uint getCount();

        string getDeviceName(uint index);

        string getDevicePID(uint index);

        void release();
    }

    /// <summary>Device choice, volume, mute and device tests.</summary>
    public interface ITXDeviceManager
    {
        /// <summary>Never null: an empty list here.</summary>
        ITRTCDeviceCollection getDevicesList(TRTCDeviceType type);

        /// <summary>The device chosen for <paramref name="type"/>: an entry with the id last set, or empty strings.</summary>
        ITRTCDeviceInfo getCurrentDevice(TRTCDeviceType type);

        int setCurrentDevice(TRTCDeviceType type, string deviceId);

        uint getCurrentDeviceVolume(TRTCDeviceType type);

        int setCurrentDeviceVolume(TRTCDeviceType type, uint volume);

        bool getCurrentDeviceMute(TRTCDeviceType type);

        int setCurrentDeviceMute(TRTCDeviceType type, bool mute);

        int startMicDeviceTest(uint interval);

        int stopMicDeviceTest();

        int startSpeakerDeviceTest(string filePath);

        int stopSpeakerDeviceTest();
    }

    internal sealed class StandInDeviceCollection : ITRTCDeviceCollection
    {
        public uint getCount() => 0;

        public string getDeviceName(uint index) => throw new ArgumentOutOfRangeException(nameof(index), index, "There are no devices.");

        public string getDevicePID(uint index) => throw new ArgumentOutOfRangeException(nameof(index), index, "There are no devices.");

        public void release()
        {
        }
    }

    internal sealed class StandInDeviceInfo : ITRTCDeviceInfo
    {
        private readonly string id;

        public StandInDeviceInfo(string id) => this.id = id ?? string.Empty;

        public string getDeviceName() => id;

        public string getDevicePID() => id;
    }

    internal sealed class StandInDeviceManager : ITXDeviceManager
    {
        private const uint DefaultVolume = 100;

        private readonly Dictionary<TRTCDeviceType, string> current = new();
        private readonly Dictionary<TRTCDeviceType, uint> volume = new();
        private readonly Dictionary<TRTCDeviceType, bool> mute = new();

        public ITRTCDeviceCollection getDevicesList(TRTCDeviceType type) => new StandInDeviceCollection();

        public ITRTCDeviceInfo getCurrentDevice(TRTCDeviceType type)
        {
            lock (current)
            {
                return new StandInDeviceInfo(current.GetValueOrDefault(type));
            }
        }

        public int setCurrentDevice(TRTCDeviceType type, string deviceId)
        {
            lock (current)
            {
                current[type] = deviceId;
            }
            return 0;
        }

        public uint getCurrentDeviceVolume(TRTCDeviceType type)
        {
            lock (volume)
            {
                return volume.GetValueOrDefault(type, DefaultVolume);
            }
        }

        public int setCurrentDeviceVolume(TRTCDeviceType type, uint value)
        {
            lock (volume)
            {
                volume[type] = Math.Min(value, 100u);
            }
            return 0;
        }

        public bool getCurrentDeviceMute(TRTCDeviceType type)
        {
            lock (mute)
            {
                return mute.GetValueOrDefault(type);
            }
        }

        public int setCurrentDeviceMute(TRTCDeviceType type, bool value)
        {
            lock (mute)
            {
                mute[type] = value;
            }
            return 0;
        }

        /// <summary>
        /// Starts no test and returns 0, so onTestMicVolume is never raised here; the real manager
        /// captures from the microphone and reports its level.
        /// </summary>
        public int startMicDeviceTest(uint interval) => 0;

        public int stopMicDeviceTest() => 0;

        /// <summary>
        /// Plays nothing and returns 0; the real manager plays the given file through the current
        /// speaker.
        /// </summary>
        public int startSpeakerDeviceTest(string filePath) => 0;

        public int stopSpeakerDeviceTest() => 0;
    }
}
