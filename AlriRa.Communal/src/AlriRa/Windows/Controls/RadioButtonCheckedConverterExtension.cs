/*
 * Maps between a bound value and a checked state: it is checked when the value equals the
 * parameter, and checking it writes the parameter back to the source.
 */
#nullable enable
namespace AlriRa.Windows.Controls
{
    public sealed class RadioButtonCheckedConverterExtension : AlriRa.Windows.Data.ValueConverterExtension
    {
        public override object? Convert(object? value, System.Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            #region 功能实现
            return object.Equals(value, parameter);
            #endregion
        }
        public override object? ConvertBack(object? value, System.Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            #region
            // False or null leaves the source untouched instead of clearing it.
            if (!object.Equals(value, true)) return System.Windows.Data.Binding.DoNothing;
            return parameter;
            #endregion
        }
    }
}
