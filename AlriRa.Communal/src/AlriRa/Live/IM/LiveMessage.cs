/*
 * Defines the JSON payload exchanged in the room, with keys type, role, code, name, text and
 * userIds, used for both chat and command messages. The constructors set type to 1 for chat and 2
 * for commands.
 */
using System;
using Newtonsoft.Json;

namespace AlriRa.Live.IM
{
    [Serializable]
    public sealed class LiveMessage
    {
        /// <summary>
        /// This field is private but still serialized through JsonProperty.
        /// </summary>
        [JsonProperty("type")]
        private int type;

        [JsonProperty("role")]
        public Role Role { get; private set; }

        [JsonProperty("code")]
        public OpCode Code { get; private set; }

        [JsonProperty("name")]
        public string Name { get; private set; }

        [JsonProperty("text")]
        public string Text { get; private set; }

        [JsonProperty("userIds")]
        public string[] UserIds { get; private set; }

        /// <summary>
        /// Used by Json.NET during deserialization, which fills the private setters because of
        /// their JsonProperty attributes.
        /// </summary>
        [JsonConstructor]
        public LiveMessage()
        {
        }

        /// <summary>
        /// Chat form: the code is always OpCode.文本消息 and UserIds stays null.
        /// </summary>
        public LiveMessage(Role role, string name, string text)
        {
            Role = role;
            Name = name;
            Text = text;
            type = 1;
            Code = OpCode.文本消息;
        }

        /// <summary>
        /// Command form: Role keeps its default of 未知, and type is 2 even when code is OpCode.文本消息.
        /// </summary>
        public LiveMessage(OpCode code, string text = null, params string[] userIDs)
        {
            Code = code;
            type = 2;
            Text = text;
            UserIds = userIDs;
        }

        public LiveMessage(Role role, OpCode code, string name = null, string text = null, params string[] userIDs)
        {
            Role = role;
            Code = code;
            Name = name;
            Text = text;
            UserIds = userIDs;
            type = code == OpCode.文本消息 ? 1 : 2;
        }
        /// <summary>
        /// Lets a bare OpCode stand for a LiveMessage, giving a null Text and an empty UserIds
        /// array.
        /// </summary>
        public static implicit operator LiveMessage(OpCode opcode)
        {
            return new LiveMessage(opcode, null);
        }
    }
}
