/*
 * Formats a bytes-per-second rate with two decimals and a binary unit from B/s to TB/s. NaN, or
 * input that cannot be read as a number, gives UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;

namespace AlriRa.Windows.Data
{
    /// <summary>
    /// 数字转换成速度字符串形式的转换器。
    /// </summary>
    public sealed class NumberToSpeedStringConverterExtension : ValueConverterExtension
    {
        /// <summary>
        /// 换算单位。
        /// </summary>
        private const double UNIT = 1024d;

        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Null converts to 0 and shows 0.00 B/s. Strings are parsed with the invariant
                // culture, and a FormatException or InvalidCastException falls to the catch.
                double d = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (double.IsNaN(d))
                {
                    return DependencyProperty.UnsetValue;
                }
                // Below 1024 the raw number prints, so 512 gives 512.00 B/s, and negative rates
                // also stay in this branch.
                if (d < UNIT)
                {
                    return d.ToString("0.00 B/s", CultureInfo.InvariantCulture);
                }
                // The bounds are 1024 squared, cubed and to the fourth power. For example, 2560
                // gives 2.50 KB/s and 3145728 gives 3.00 MB/s.
                if (d < 1048576d)
                {
                    return (d / UNIT).ToString("0.00 KB/s", CultureInfo.InvariantCulture);
                }
                if (d < 1073741824d)
                {
                    return (d / 1048576d).ToString("0.00 MB/s", CultureInfo.InvariantCulture);
                }
                if (d < 1099511627776d)
                {
                    return (d / 1073741824d).ToString("0.00 GB/s", CultureInfo.InvariantCulture);
                }
                return (d / 1099511627776d).ToString("0.00 TB/s", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // 转换不成功则返回 UnsetValue
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
