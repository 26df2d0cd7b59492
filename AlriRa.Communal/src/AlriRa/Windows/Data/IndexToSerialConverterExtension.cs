/*
 * Turns a zero-based index into a one-based serial number for display.
 */
using System;
using System.Globalization;

namespace AlriRa.Windows.Data
{
    /// <summary>
    /// 索引值到序号的转换器。
    /// </summary>
    public sealed class IndexToSerialConverterExtension : ValueConverterExtension
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Index 0 shows as 1; the value must be a boxed int.
            return (int)value + 1;
        }
    }
}
