/*
 * Lets an image binding fall back when its source value is null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace AlriRa.Windows.Data
{
    /// <summary>
    /// <see langword="null"/> 图像的转换器。
    /// </summary>
    public sealed class NullImageConverterExtension : ValueConverterExtension
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // UnsetValue makes the binding use its FallbackValue, or the property's default when
            // no FallbackValue is set.
            return value ?? DependencyProperty.UnsetValue;
        }

        /// <inheritdoc/>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // DoNothing leaves the source untouched when the target changes.
            return Binding.DoNothing;
        }
    }
}
