/*
 * Converts an avatar link into an image for data binding: image-source targets get the bitmap
 * itself, and brush targets get it wrapped in a brush that fills the area. Links are fetched
 * without using the cache. When the value is not a link or loading throws, an application resource
 * is returned instead.
 */
using System;
using System.Globalization;
using System.Net.Cache;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AlriRa.Windows.Data;

namespace AlriRa.Windows.Media.Imaging
{
    /// <summary>
    ///     表示头像链接到头像位图的值转换器。
    /// </summary>
    public sealed class UriToAvatarConverterExtension : ValueConverterExtension
    {
        /// <summary>
        ///     将头像链接转换为头像位图。
        /// </summary>
        /// <param name="value"> 要转换的值。 </param>
        /// <param name="targetType"> 要转换为的类型。 </param>
        /// <param name="parameter"> 要使用的转换器参数。 </param>
        /// <param name="culture"> 要用在转换器中的区域性信息。 </param>
        /// <returns> 转换后的值。 </returns>
        public override Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value != null && value.ToString().StartsWith("//"))
            {
                value = $"http:{value}";
            }

            var bitmap = GetBitmapImage(value, parameter);
            if (targetType.IsSubclassOf<ImageSource>(true))
            {
                return bitmap;
            }
            if (targetType.IsSubclassOf<Brush>(true))
            {
                return new ImageBrush(bitmap) { Stretch = Stretch.UniformToFill }.Frozen();
            }
            throw new InvalidCastException($"无法从“{value}”创建/转换为“{targetType}”对象。");
        }

        private static BitmapSource GetBitmapImage(Object value, Object parameter)
        {
            try
            {
                var uri = GetUri(value);
                if (uri != null)
                {
                    return new BitmapImage(uri, new RequestCachePolicy(RequestCacheLevel.BypassCache)).Frozen();
                }
            }
            catch (Exception)
            {
            }
            // If no resource matches the parameter, or the default key when the parameter is null,
            // or the resource is not a BitmapSource, the result is null.
            return Application.Current.TryFindResource(parameter ?? "默认.头像") as BitmapSource;
        }

        private static Uri GetUri(Object value)
        {
            // A String is parsed as relative or absolute; a malformed one throws, and the caller
            // catches that. Any other type yields null.
            return value as Uri ?? (value as String != null ? new Uri((String)value, UriKind.RelativeOrAbsolute) : null);
        }
    }
}
