/*
 * Tells a binding whether the bound enum value contains the flag given as the converter parameter.
 */
using System;
using System.Globalization;

namespace AlriRa.Windows.Data
{
    /// <summary>
    /// 当枚举值包含某标志时为 <see langword="true"/> 否则为 <see langword="false"/> 的转换器。
    /// </summary>
    public sealed class HasFlagConverterExtension : ValueConverterExtension
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing or non-enum value or parameter gives false, and a zero flag is always
            // reported as contained.
            return value is Enum current && parameter is Enum flag
                ? BooleanBoxes.Box(current.HasFlag(flag))
                : BooleanBoxes.FalseBox;
        }
    }
}
