/*
 * Reads polymorphic message elements. When Elem is requested, it loads the JSON object, picks a
 * concrete element type from its elem_type field and deserialises into that subtype, wrapping
 * anything unrecognised in InvalidElem. Writing is switched off, so serialisation takes the
 * default path.
 */
using AlriRa.QCloud.TIM.Converters;
using AlriRa.QCloud.TIM.Messaging;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Converters
{
    public sealed class ElemConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Elem);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (objectType == typeof(Elem))
            {
                // JSON that is not an object, such as null or an array, ends in
                // NotSupportedException.
                if (serializer.Deserialize(reader) is JObject jObject)
                {
                    // Element types other than these four, including numeric values with no
                    // ElemType name, fall to the default arm.
                    return GetElemType(jObject, serializer) switch
                    {
                        ElemType.Text => jObject.ToObject<TextElem>(serializer),

                        ElemType.Face => jObject.ToObject<FaceElem>(serializer),

                        ElemType.GroupTips => jObject.ToObject<GroupTipsElem>(serializer),

                        ElemType.GroupReport => jObject.ToObject<GroupReportElem>(serializer),

                        _ => new InvalidElem(jObject)
                    };
                }

                throw new NotSupportedException();
            }
            else
            {
                // This branch is reached when the converter is bound to a type other than Elem.
                // Removing it from that type's contract keeps Deserialize from calling back into
                // ReadJson for the same type. If the resolver caches contracts, the removal also
                // lasts for later reads.
                var contractResolver = serializer.ContractResolver;
                if (contractResolver != null)
                {
                    var contract = contractResolver.ResolveContract(objectType);
                    if (contract != null && contract.Converter is ElemConverter)
                    {
                        contract.Converter = null;
                    }
                }
                return serializer.Deserialize(reader, objectType);
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        private static ElemType GetElemType(JObject jObject, JsonSerializer serializer)
        {
            try
            {
                // A missing or non-scalar elem_type, or a value that cannot convert to ElemType,
                // yields Invalid instead of an exception.
                if (jObject["elem_type"] is JValue jValue)
                {
                    return jValue.ToObject<ElemType>(serializer);
                }
            }
            catch (Exception)
            {
            }
            return ElemType.Invalid;
        }
    }
}
