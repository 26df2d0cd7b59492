/*
 * Passes an enum value to a binding as its int value, in one direction only.
 */
using System;
using System.Globalization;

namespace AlriRa.Windows.Data
{
    /// <summary>
    /// 将一个枚举值转换成它的 <see cref="Int32"/> 类型进行绑定的转换器。
    /// </summary>
    public sealed class EnumToInt32ConverterExtension : ValueConverterExtension
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing succeeds only for an int or an int-based enum; other types and null throw.
            return (int)value;
        }
    }
}
