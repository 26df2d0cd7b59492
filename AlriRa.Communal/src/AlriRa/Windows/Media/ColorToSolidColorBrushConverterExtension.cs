/*
 * Turns a Color into a new SolidColorBrush, passed through Frozen, and a SolidColorBrush back into
 * its Color; any other input yields DependencyProperty.UnsetValue so the binding falls back.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace AlriRa.Windows.Media
{
    public sealed class ColorToSolidColorBrushConverterExtension : Data.ValueConverterExtension
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Color color)
                return new SolidColorBrush(color).Frozen();
            return DependencyProperty.UnsetValue;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is SolidColorBrush brush)
                return brush.Color;
            return DependencyProperty.UnsetValue;
        }
    }
}
