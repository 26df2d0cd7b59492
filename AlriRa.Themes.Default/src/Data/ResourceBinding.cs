/*
 * Resolves a theme resource as a binding value: the single OneTime child binding uses this object
 * as its source, so the nested converter receives the ResourceBinding itself and returns the value
 * ThemeResources.Get gives for its Key, read when the binding is evaluated.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Xaml;
namespace AlriRa.Windows.Data
{
    public sealed class ResourceBinding : PriorityBinding
    {
        /// <summary>
        /// One converter instance is shared by every ResourceBinding; it keeps no state of its own.
        /// </summary>
        static readonly IValueConverter converter = new ThemeResourceConverterExtension();
        public object Key { get; set; }
        public ResourceBinding()
        {
            // Source = this is what lets the converter reach Key.
            Bindings.Add(new Binding
            {
                Mode = BindingMode.OneTime,
                Converter = converter,
                Source = this
            });
        }
        public ResourceBinding(object key) : this() => Key = key;
        sealed class ThemeResourceConverterExtension : IValueConverter
        {
            object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
                => value is ResourceBinding binding ? ThemeResources.Get(binding.Key) : throw new InvalidOperationException();
            object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
        }
    }
}
