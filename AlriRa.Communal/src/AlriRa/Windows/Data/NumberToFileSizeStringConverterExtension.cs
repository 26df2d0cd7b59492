/*
 * Formats a byte count with two decimals and a binary unit from B to TB. NaN, or input that cannot
 * be read as a number, gives UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;

namespace AlriRa.Windows.Data
{
    /// <summary>
    /// 数字转换成文件大小字符串形式的转换器。
    /// </summary>
    public sealed class NumberToFileSizeStringConverterExtension : ValueConverterExtension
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
                // Null converts to 0 and shows 0.00 B. A string is parsed with the invariant
                // culture, and a parse or cast failure falls to the catch.
                double d = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (double.IsNaN(d))
                {
                    return DependencyProperty.UnsetValue;
                }
                // Negative values also fall below this bound and print as bytes, for example
                // -2048.00 B, while 1536 passes it and gives 1.50 KB.
                if (d < UNIT)
                {
                    return d.ToString("0.00 B", CultureInfo.InvariantCulture);
                }
                // The bounds are 1024 squared, cubed and to the fourth power, so 5000000 divided
                // by 1048576 gives 4.77 MB.
                if (d < 1048576d)
                {
                    return (d / UNIT).ToString("0.00 KB", CultureInfo.InvariantCulture);
                }
                if (d < 1073741824d)
                {
                    return (d / 1048576d).ToString("0.00 MB", CultureInfo.InvariantCulture);
                }
                if (d < 1099511627776d)
                {
                    return (d / 1073741824d).ToString("0.00 GB", CultureInfo.InvariantCulture);
                }
                // Values of 1024 to the fourth power or more stay in TB, because no larger unit
                // exists here.
                return (d / 1099511627776d).ToString("0.00 TB", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // 转换不成功则返回 UnsetValue
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
