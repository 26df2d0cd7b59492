using System;

namespace AlriRa.Teacher.Entity.Attributes
{
    /// <summary>
    /// AllowMultiple defaults to false, so a member carries at most one of these.
    /// GetAttributeMappingName depends on that to read a single instance.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class StringFormatMappingAttribute : Attribute
    {
        /// <summary>
        /// 格式
        /// </summary>
        public string Format;
        /// <summary>
        /// 格式不对出发的报错
        /// </summary>
        public string ErrorMessage;
        /// <summary>
        /// 输入的长度限制，小于这个长度触发报错
        /// </summary>
        public int MinLength;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public StringFormatMappingAttribute() { }
        /// <summary>
        /// 构造函数，设置键值对文本，映射对象
        /// </summary>
        /// <param name="format">格式</param>
        /// <param name="errorMessage">格式不对出发的报错</param>
        /// <param name="minLength">输入的长度限制，小于这个长度触发报错</param>
        public StringFormatMappingAttribute(string format, string errorMessage, int minLength)
        {
            Format = format;
            ErrorMessage = errorMessage;
            MinLength = minLength;
        }

        /// <summary>
        /// 获取键值对
        /// </summary>
        /// <returns>第一个是格式，第二个是格式不对出发的报错，第三个是输入的长度限制，小于这个长度触发报错</returns>
        public Tuple<string, string, int> GetMappingName()
        {
            // The order is fixed: Item1 is the format, Item2 the error message and Item3 the
            // minimum length.
            return new Tuple<string, string, int>(Format, ErrorMessage, MinLength);
        }
    }
}
