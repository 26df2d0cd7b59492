/*
 * The base of message elements: each subclass fixes ElemType through the protected constructor,
 * and ElemConverter is attached for Elem JSON.
 */
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Messaging
{
    [JsonConverter(typeof(Converters.ElemConverter))]
    public abstract class Elem
    {
        [JsonProperty("elem_type")]
        public ElemType ElemType { get; }


        protected Elem(ElemType elemType) => ElemType = elemType;
    }
}
