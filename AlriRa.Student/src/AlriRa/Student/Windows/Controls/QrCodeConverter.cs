/*
 * A one-way converter that turns non-empty text into a frozen QR code bitmap.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using QRCoder;

namespace AlriRa.Student.Windows.Controls
{
    /// <summary>
    /// 将扫码登录的内容绘制为二维码图片；内容为空时没有图片。
    /// </summary>
    public sealed class QrCodeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than a non-empty string gives null, so no image shows.
            if (value is not string { Length: > 0 } content) return null;

            var image = new BitmapImage();
            image.BeginInit();
            // OnLoad decodes the whole stream at EndInit, so the stream is not needed afterwards.
            image.CacheOption = BitmapCacheOption.OnLoad;
            // Uses error correction level M and 8 pixels per module, encoded as PNG.
            image.StreamSource = new MemoryStream(PngByteQRCodeHelper.GetQRCode(content, QRCodeGenerator.ECCLevel.M, 8));
            image.EndInit();
            image.Freeze();
            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
