using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace AlriRa.Windows.Controls
{
    public sealed partial class ApplicationIconExtension
    {
        /// <summary>
        /// Extracts the icon at <see cref="Index"/> in <see cref="Size"/> from the program file;
        /// null when the file has no such icon.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (NativeMethods.PrivateExtractIcons(fileName, Index, Size, Size, out IntPtr hIcon, out _, 1, 0) == 0 || hIcon == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                BitmapSource source = Imaging.CreateBitmapSourceFromHIcon(hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                source.Freeze();
                return source;
            }
            finally
            {
                NativeMethods.DestroyIcon(hIcon);
            }
        }
    }
}
