/*
 * iOS-only offline push settings: a title, a sound and whether the badge is ignored, under the
 * ios_offline_push_config keys.
 */
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Messaging
{
    public class IOSOfflinePushConfig
    {
        [JsonProperty("ios_offline_push_config_title")]
        public string Title { get; set; }

        [JsonProperty("ios_offline_push_config_sound")]
        public string Sound { get; set; }

        [JsonProperty("ios_offline_push_config_ignore_badge")]
        public bool IgnoreBadge { get; set; }
    }
}
