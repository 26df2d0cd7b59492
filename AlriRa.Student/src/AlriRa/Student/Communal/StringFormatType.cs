using System.Text.RegularExpressions;

namespace AlriRa.Student.Communal
{
    /// <summary>
    /// 输入格式校验
    /// </summary>
    public static class StringFormatType
    {
        /// <summary>
        /// 校验输入是否符合格式
        /// </summary>
        /// <param name="value">输入</param>
        /// <param name="format">格式（正则表达式）</param>
        /// <param name="minLength">输入的长度限制，小于这个长度不通过</param>
        /// <returns>不为空、长度够且符合格式时为 true</returns>
        public static bool ValidationResult(string value, string format, int minLength)
        {
            return value is not null && value.Length >= minLength && Regex.IsMatch(value, format);
        }
    }
}
