/*
 * Flips the sign of signed numeric binding values, in one direction only.
 */
using System;
using System.Globalization;

namespace AlriRa.Windows.Data
{
    /// <summary>
    /// 将数字反转符号。
    /// </summary>
    public sealed class InverseNumberConverterExtension : ValueConverterExtension
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // sbyte and short negate to int, so a short 5 comes back as a boxed int -5. Unsigned
            // and other types fall to the base, which throws NotImplementedException.
            return value switch
            {
                decimal num => -num,
                double num => -num,
                float num => -num,
                sbyte num => -num,
                short num => -num,
                long num => -num,
                int num => -num,
                _ => base.Convert(value, targetType, parameter, culture)
            };
        }
    }
}
