using System;
using System.Globalization;

namespace AlriRa.Windows.Data
{
    /// <summary>
    /// 当绑定值为 <see langword="null"/> 时为 <see langword="true"/>。
    /// </summary>
    public sealed class IsNullConverterExtension : ValueConverterExtension
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only null counts; an empty string gives false.
            return value == null;
        }
    }
}
