/*
 * Base for multi-value converters that can be used as markup extensions. By default it passes the
 * bound values on and does not convert back.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

using AlriRa.Windows.Markup;

namespace AlriRa.Windows.Data
{
    /// <summary>
    /// 多值标记转换器的基类。
    /// </summary>
    [MarkupExtensionReturnType(typeof(IMultiValueConverter))]
    public class MultiValueConverterExtension : MarkupExtensionBase, IMultiValueConverter
    {
        /// <inheritdoc/>
        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Clone returns a new shallow-copied array, so the binding's own values array is not
            // handed to the target.
            return values.Clone();
        }

        /// <inheritdoc/>
        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
