/*
 * A plain text element tagged ElemType.Text, whose content can also be read back as JSON through
 * TryParse.
 */
using System;
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Messaging
{
    public sealed class TextElem : Elem
    {
        [JsonProperty("text_elem_content")]
        public string Content { get; private set; }


        public TextElem(string content) :
            base(ElemType.Text) =>
            Content = content;


        /// <summary>
        /// DebuggerNonUserCode keeps the debugger's Just My Code mode from breaking on the
        /// exceptions caught below.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        public bool TryParse<T>(out T result, JsonSerializerSettings settings = default)
        {
            try
            {
                // Content is parsed as JSON into T using the given settings, with null meaning the
                // defaults. Any failure is caught and returns false with result set to default;
                // for example, Content "hello" is not JSON.
                result = (T)JsonConvert.DeserializeObject(Content, typeof(T), settings);
                return true;

            }
            catch (Exception)
            {
                result = default;
                return false;

            }

        }

        public static implicit operator TextElem(string value) =>
            new TextElem(value);
    }
}
