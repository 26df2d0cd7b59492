using System;

namespace Newtonsoft.Json.Converters
{
    /// <summary>
    /// Unix time in seconds to local <see cref="DateTime"/> and back; 0 or null reads as
    /// <see cref="DateTime.MinValue"/>.
    /// </summary>
    public sealed class UnixTimestampConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Fractions are rounded to the nearest second, ties to even: 1.5 gives 2 and 2.5 gives
            // 2. Null tokens, other tokens and unparseable strings give 0.
            long seconds = reader.TokenType switch
            {
                JsonToken.Integer => Convert.ToInt64(reader.Value),
                JsonToken.Float => Convert.ToInt64(reader.Value),
                JsonToken.String when long.TryParse((string)reader.Value, out long value) => value,
                _ => 0,
            };
            // FromUnixTimeSeconds throws for values outside years 1 to 9999.
            return seconds == 0 ? DateTime.MinValue : DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A DateTime of Unspecified kind is taken as local time. A value that isn't a DateTime
            // is written as 0.
            writer.WriteValue(value is DateTime time && time != DateTime.MinValue ? new DateTimeOffset(time).ToUnixTimeSeconds() : 0L);
        }
    }
}
