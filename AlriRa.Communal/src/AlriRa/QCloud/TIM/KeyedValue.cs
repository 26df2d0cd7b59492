/*
 * Abstract base for a string key paired with a string value; derived types may reassign either
 * through the protected setters.
 */
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM
{
    public abstract class KeyedValue
    {
        public virtual string Key { get; protected set; }

        public virtual string Value { get; protected set; }

        [JsonConstructor]
        private KeyedValue() { }

        public KeyedValue(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
