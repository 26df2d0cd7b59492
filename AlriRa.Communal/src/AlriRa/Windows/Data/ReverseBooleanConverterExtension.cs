/*
 * Negates a bool in both binding directions.
 */
using System;
using System.Globalization;

namespace AlriRa.Windows.Data
{
    /// <summary>
    /// <see cref="bool"/> 类型反转的转换器。
    /// </summary>
    public sealed class ReverseBooleanConverterExtension : ValueConverterExtension
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws for null or non-bool values, so a null nullable-bool source
            // fails here.
            return BooleanBoxes.Box(!(bool)value);
        }

        /// <inheritdoc/>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return BooleanBoxes.Box(!(bool)value);
        }
    }
}
