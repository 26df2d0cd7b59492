/*
 * Base for single-value converters that are also markup extensions. Both directions throw until a
 * subclass overrides them.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

using AlriRa.Windows.Markup;

namespace AlriRa.Windows.Data
{
    /// <summary>
    /// 值标记转换器的基类。
    /// </summary>
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public abstract class ValueConverterExtension : MarkupExtensionBase, IValueConverter
    {
        /// <inheritdoc/>
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <inheritdoc/>
        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A two-way binding through a subclass that overrides only Convert throws here when
            // the target value changes.
            throw new NotImplementedException();
        }
    }
}
