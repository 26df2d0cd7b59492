/*
 * Returns true for null or an empty string.
 */
using System;
using System.Globalization;

namespace AlriRa.Windows.Data
{
    /// <summary>
    /// 当绑定值为 <see langword="null"/> 或者空字符串时为 <see langword="true"/>。
    /// </summary>
    public sealed class IsNullOrEmptyConverterExtension : ValueConverterExtension
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-null non-string value such as 0 gives false, and a string of spaces also gives
            // false.
            return value is string s ? string.IsNullOrEmpty(s) : value == null;
        }
    }
}
