using System;
using System.Globalization;
using System.Windows.Data;

namespace AlriRa.Windows.Data
{
    /// <summary>
    /// <see cref="string"/> 到 <see cref="Nullable{Double}"/> 类型转换的转换器。
    /// </summary>
    public sealed class StringToNullableDoubleConverterExtension : ValueConverterExtension
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Forward pass-through; the target turns the number into text itself.
            return value;
        }

        /// <inheritdoc/>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string? input = value as string;
            // Empty text writes null; other unparsable input leaves the source unchanged. Parsing
            // follows the current thread culture, not the binding culture.
            return input is "" ? null : input == null || !double.TryParse(input, out double result) ? Binding.DoNothing : result;
        }
    }
}
