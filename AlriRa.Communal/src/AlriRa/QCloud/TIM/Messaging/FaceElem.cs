/*
 * A face element: an index plus an optional extra string, tagged ElemType.Face. Index and Extra
 * have private setters, so only the constructors or deserialization set them.
 */
using Newtonsoft.Json;

namespace AlriRa.QCloud.TIM.Messaging
{
    public sealed class FaceElem : Elem
    {
        [JsonProperty("face_elem_index")]
        public int Index { get; private set; }

        [JsonProperty("face_elem_buf")]
        public string Extra { get; private set; }

        [JsonConstructor]
        private FaceElem() :
            base(ElemType.Face)
        { }

        /// <summary>
        /// A lone int argument picks this overload over the one with an optional extra, so Extra
        /// stays null; the implicit conversion FaceElem f = 3 takes the same path.
        /// </summary>
        public FaceElem(int index) :
            this() => Index = index;

        public FaceElem(int index, string extra = default) :
            this(index) => Extra = extra;

        public static implicit operator FaceElem(int index) =>
            new FaceElem(index);
    }
}
