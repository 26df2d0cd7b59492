/*
 * Carries one chat message or command as JSON: role, a numeric type, operation code, sender name,
 * text and target user IDs. Sender and ServerTime are ignored by JSON and set only locally. Parse
 * reads Text as JSON of another type.
 */
using AlriRa.Live.Messenger.Grouping;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;

namespace AlriRa.Live.Messenger.Messaging
{
    [Serializable]
    public sealed class LiveMessage : StringifyObject
    {
        [JsonProperty("role")]
        public Role Role { get; private set; }

        [JsonProperty("type")]
        private readonly int type;

        [JsonProperty("code")]
        public OpCode Code { get; private set; }

        [JsonProperty("name")]
        public string Name { get; private set; }

        [JsonProperty("text")]
        public string Text { get; private set; }

        [JsonProperty("userIds")]
        public ReadOnlyCollection<string> UserIDs { get; }

        [JsonIgnore]
        public LiveMember Sender { get; internal set; }

        [JsonIgnore]
        public DateTime ServerTime { get; internal set; }

        /// <summary>
        /// Used for JSON deserialisation, so UserIDs is an empty list rather than null when userIds
        /// is absent; the other properties are filled through their private setters.
        /// </summary>
        [JsonConstructor]
        private LiveMessage([JsonProperty("userIds")] string[] userIDs)
        {
            UserIDs = new ReadOnlyCollection<string>(userIDs ?? Array.Empty<string>());
        }

        public LiveMessage(Role role, string name, string text)
        {
            Role = role;
            Name = name;
            Text = text;

            type = 1;
            Code = OpCode.文本消息;
        }

        /// <summary>
        /// Sets type to 2 for any code, while the constructor below derives it from the code: 1 for
        /// OpCode.文本消息, otherwise 2.
        /// </summary>
        public LiveMessage(OpCode code, string text = null, params string[] userIDs)
        {
            Code = code;
            type = 2;
            Text = text;
            UserIDs = new ReadOnlyCollection<string>(userIDs ?? Array.Empty<string>());
        }

        public LiveMessage(Role role, OpCode code, string name = null, string text = null, params string[] userIDs)
        {
            Role = role;
            Code = code;
            Name = name;
            Text = text;
            UserIDs = new ReadOnlyCollection<string>(userIDs ?? Array.Empty<string>());

            type = code == OpCode.文本消息 ? 1 : 2;
        }

        /// <summary>
        /// Reads Text as JSON of type T, as done for Notification payloads, passing default(T) to
        /// Parse.
        /// </summary>
        public T Parse<T>()
        {
            return Text.Parse<T>(default(T));
        }

        /// <summary>
        /// Lets an OpCode stand where a LiveMessage is expected, with no role, name, text or
        /// recipients.
        /// </summary>
        public static implicit operator LiveMessage(OpCode code)
        {
            return new LiveMessage(code);
        }
    }
}
