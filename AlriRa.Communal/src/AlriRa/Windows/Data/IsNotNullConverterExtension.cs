using System;
using System.Globalization;

namespace AlriRa.Windows.Data
{
    /// <summary>
    /// 当绑定值不为 <see langword="null"/> 时为 <see langword="true"/>。
    /// </summary>
    public sealed class IsNotNullConverterExtension : ValueConverterExtension
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns a boxed bool so it can drive Visibility or IsEnabled triggers.
            return value != null;
        }
    }
}
