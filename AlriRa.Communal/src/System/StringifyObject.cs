using System.ComponentModel;
using Newtonsoft.Json;

namespace System
{
    /// <summary>
    /// An object whose text form is its JSON, so it can be handed to APIs that take JSON strings.
    /// </summary>
    public abstract class StringifyObject
    {
        public override string ToString() => this.Stringify();

        public static implicit operator string(StringifyObject obj) => obj?.ToString();
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class StringifyExtensions
    {
        /// <summary>
        /// Serialises the object to JSON; null stays null.
        /// </summary>
        public static string Stringify(this object obj, Formatting formatting = Formatting.None)
        {
            return obj is null ? null : JsonConvert.SerializeObject(obj, formatting);
        }

        /// <summary>
        /// Deserialises JSON; empty or malformed text gives defaultValue instead of throwing.
        /// </summary>
        public static T Parse<T>(this string json, T defaultValue = default)
        {
            if (string.IsNullOrEmpty(json))
            {
                return defaultValue;
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
