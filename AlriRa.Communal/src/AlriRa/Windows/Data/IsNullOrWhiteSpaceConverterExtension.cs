/*
 * Returns true for null, an empty string, or a string made only of white space.
 */
using System;
using System.Globalization;

namespace AlriRa.Windows.Data
{
    /// <summary>
    /// 当绑定值为 <see langword="null"/> 或者由空格组成的字符串时为 <see langword="true"/>。
    /// </summary>
    public sealed class IsNullOrWhiteSpaceConverterExtension : ValueConverterExtension
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-null value that is not a string, such as 0, gives false.
            return value is string s ? string.IsNullOrWhiteSpace(s) : value == null;
        }
    }
}
