/*
 * Offline push settings for a message: a description, an extension string, a push flag and nested
 * iOS and Android blocks, each of which stays null until it is assigned.
 */
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Messaging
{
    public class OfflinePushConfig
    {
        [JsonProperty("offline_push_config_desc")]
        public string Desc { get; set; }

        [JsonProperty("offline_push_config_ext")]
        public string Ext { get; set; }

        [JsonProperty("offline_push_config_flag")]
        public OfflinePushFlag Flag { get; set; }

        [JsonProperty("offline_push_config_ios_config")]
        public IOSOfflinePushConfig IOSConfig { get; set; }

        [JsonProperty("offline_push_config_android_config")]
        public AndroidOfflinePushConfig AndroidConfig { get; set; }
    }
}
