/*
 * Maps a bool to Visible or Collapsed and back, with any non-null converter parameter inverting
 * the result in both directions.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

using AlriRa.Windows.Data;

namespace AlriRa.Windows.Controls
{
    /// <summary>
    /// <see cref="BooleanToVisibilityConverter"/> 的扩展。
    /// </summary>
    [Localizability(LocalizationCategory.NeverLocalize)]
    public sealed class BooleanToVisibilityConverterExtension : ValueConverterExtension
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Anything that is not a boxed bool, including null, counts as false.
            bool flag = value is bool b ? b : value is bool? && ((bool?)value).GetValueOrDefault();
            // Only the parameter's presence matters, so even the string "False" inverts.
            if (parameter != null)
            {
                flag = !flag;
            }
            return flag ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <inheritdoc/>
        public override object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Both Hidden and Collapsed read back as false.
            bool flag = value is Visibility v && v == Visibility.Visible;
            if (parameter != null)
            {
                flag = !flag;
            }
            return flag;
        }
    }
}
