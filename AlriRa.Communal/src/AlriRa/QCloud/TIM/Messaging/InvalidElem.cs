/*
 * An element tagged ElemType.Invalid that holds a raw JObject. Content is excluded from JSON, and
 * only this assembly can construct it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlriRa.QCloud.TIM.Messaging
{
    public sealed class InvalidElem : Elem
    {
        [JsonIgnore]
        public JObject Content { get; private set; }


        internal InvalidElem(JObject content) :
            base(ElemType.Invalid) =>
            Content = content;
    }
}
