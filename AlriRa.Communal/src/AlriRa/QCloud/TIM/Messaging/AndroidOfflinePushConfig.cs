/*
 * Android-only offline push settings: a title, a sound, the OppoChannelID value and a notify mode,
 * each under an android_offline_push_config key.
 */
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Messaging
{
    public class AndroidOfflinePushConfig
    {
        [JsonProperty("android_offline_push_config_title")]
        public string Title { get; set; }

        [JsonProperty("android_offline_push_config_sound")]
        public string Sound { get; set; }

        [JsonProperty("android_offline_push_config_oppo_channel_id")]
        public string OppoChannelID { get; set; }

        [JsonProperty("android_offline_push_config_notify_mode")]
        public AndroidOfflinePushNotifyMode NotifyMode { get; set; }
    }
}
