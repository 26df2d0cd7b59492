using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using PInvoke;
using Win32 = Microsoft.Win32;

#nullable enable
namespace System.Drawing
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static class BitmapExtensions
    {
        /// <summary>
        /// <para>from <see href="http://stackoverflow.com/a/5776523"/></para>
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="disposing"></param>
        public static Windows.Media.Imaging.BitmapSource ToBitmapSource(this System.Drawing.Bitmap bitmap
                                                                      , bool disposing = false)
        {
            // Passing FromEmptyOptions keeps the source pixel size; use the other overload to
            // scale or crop during conversion.
            return bitmap.ToBitmapSource(Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions(), disposing);
        }

        public static Windows.Media.Imaging.BitmapSource ToBitmapSource(this System.Drawing.Bitmap bitmap
                                                                      , Windows.Media.Imaging.BitmapSizeOptions sizeOptions
                                                                      , bool disposing = false)
        {
            // GetHbitmap creates a GDI bitmap handle that this method owns. The finally block
            // deletes it whether or not the conversion succeeds, because the returned BitmapSource
            // keeps its own copy of the pixels and does not take over the handle.
            var hBitmap = bitmap.GetHbitmap();

            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap
                  , IntPtr.Zero
                  , Windows.Int32Rect.Empty
                  , sizeOptions
                );
            }
            finally
            {
                // With disposing set, the source Bitmap is disposed even when the conversion
                // throws, so the caller must not use it afterward in either case.
                if (disposing)
                {
                    bitmap.Dispose();
                }

                _ = Gdi32.DeleteObject(hBitmap);
            }
        }

        /// <summary>
        /// Creates an empty WriteableBitmap with the source's width, height, DPI and matching pixel
        /// format; no pixels are copied. Throws ArgumentOutOfRangeException for any format the
        /// switch below does not map.
        /// </summary>
        public static Windows.Media.Imaging.WriteableBitmap CreateWriteableBitmap(this System.Drawing.Bitmap bitmap)
        {
            var pixelFormat = GetBitmapSourcePixelFormat(bitmap.PixelFormat);

            return new Windows.Media.Imaging.WriteableBitmap(
                bitmap.Width
              , bitmap.Height
              , bitmap.HorizontalResolution
              , bitmap.VerticalResolution
              , pixelFormat
              , pixelFormat.GetBitmapSourcePalette()
            );
        }

        // https://msdn.microsoft.com/en-us/library/system.drawing.imaging.pixelformat.aspx
        // https://msdn.microsoft.com/en-us/library/system.windows.media.imaging.bitmapsource.aspx

        /// <summary>
        /// Gets matching MediaBrush pixel format.
        /// </summary>
        /// <param name="pixelFormat">The pixel format.</param>
        /// <exception cref="ArgumentOutOfRangeException">Unsupported pixel format.</exception>
        private static Windows.Media.PixelFormat GetBitmapSourcePixelFormat(System.Drawing.Imaging.PixelFormat pixelFormat)
        {
            Windows.Media.PixelFormat format;

            // Maps each GDI+ format to the WPF format of the same bit depth, e.g. Format24bppRgb
            // to Bgr24. Any other value, such as Format16bppArgb1555, throws.
            switch (pixelFormat)
            {
                case System.Drawing.Imaging.PixelFormat.Format16bppRgb555:
                    format = Windows.Media.PixelFormats.Bgr555;
                    break;

                case System.Drawing.Imaging.PixelFormat.Format16bppRgb565:
                    format = Windows.Media.PixelFormats.Bgr565;
                    break;

                case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                    format = Windows.Media.PixelFormats.Bgr24;
                    break;

                case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
                    format = Windows.Media.PixelFormats.Bgr32;
                    break;

                case System.Drawing.Imaging.PixelFormat.Format1bppIndexed:
                    format = Windows.Media.PixelFormats.Indexed1;
                    break;

                case System.Drawing.Imaging.PixelFormat.Format4bppIndexed:
                    format = Windows.Media.PixelFormats.Indexed4;
                    break;

                case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
                    format = Windows.Media.PixelFormats.Indexed8;
                    break;

                case System.Drawing.Imaging.PixelFormat.Format16bppGrayScale:
                    format = Windows.Media.PixelFormats.Gray16;
                    break;

                case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                    format = Windows.Media.PixelFormats.Bgra32;
                    break;

                case System.Drawing.Imaging.PixelFormat.Format64bppArgb:
                    format = Windows.Media.PixelFormats.Rgba64;
                    break;

                case System.Drawing.Imaging.PixelFormat.Format48bppRgb:
                    format = Windows.Media.PixelFormats.Rgb48;
                    break;

                case System.Drawing.Imaging.PixelFormat.Format32bppPArgb:
                    format = Windows.Media.PixelFormats.Pbgra32;
                    break;

                case System.Drawing.Imaging.PixelFormat.Format64bppPArgb:
                    format = Windows.Media.PixelFormats.Prgba64;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(pixelFormat), pixelFormat, "Unsupported pixel format.");
            }

            return format;
        }

        /// <summary>
        /// Gets standard palette for specific <c>pixelFormat</c>. Only for grayscale pixel formats, otherwise returns
        /// <c>null</c>.
        /// </summary>
        /// <param name="pixelFormat">The pixel format.</param>
        private static Windows.Media.Imaging.BitmapPalette? GetBitmapSourcePalette(
            this Windows.Media.PixelFormat pixelFormat)
        {
            Windows.Media.Imaging.BitmapPalette? palette;

            // Indexed formats get fixed palettes of 2, 16 or 256 entries; every other format gets
            // null.
            if (pixelFormat == Windows.Media.PixelFormats.Indexed1)
            {
                palette = Windows.Media.Imaging.BitmapPalettes.BlackAndWhite;
            }
            else if (pixelFormat == Windows.Media.PixelFormats.Indexed4)
            {
                palette = Windows.Media.Imaging.BitmapPalettes.Gray16;
            }
            else if (pixelFormat == Windows.Media.PixelFormats.Indexed8)
            {
                palette = Windows.Media.Imaging.BitmapPalettes.Gray256;
            }
            else
            {
                palette = default;
            }

            return palette;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class PointExtensions
    {
        public static Windows.Point ToPoint(this System.Drawing.Point point)
        {
            return new Windows.Point(
                point.X
              , point.Y
            );
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class SizeExtensions
    {
        public static Windows.Size ToSize(this System.Drawing.Size size)
        {
            return new Windows.Size(size.Width, size.Height);
        }
    }
} // namespace System.Drawing

#if !ALRIRA_COMMUNAL // the same ProcessExtensions is built from src/System/Diagnostics/ProcessExtensions.cs
namespace System.Diagnostics
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ProcessExtensions
    {
        /// <summary>
        /// Reads the runtime's non-public Process.ParentProcessId property through a getter
        /// compiled once when this class is first used, so later calls skip reflection.
        /// </summary>
        private static readonly Func<Process, int> parentProcessIDGetter = typeof(Process)
                                                                          .GetProperty("ParentProcessId",
                                                                            Reflection.BindingFlags.NonPublic
                                                                            | Reflection.BindingFlags.Instance)!
                                                                          .CompileGetter<Process, int>();

        /// <summary>
        /// When disposeCurrent is true, the passed process is disposed after the read, even if the
        /// read throws.
        /// </summary>
        public static int GetParentID(this Process process, bool disposeCurrent = false)
        {
            try
            {
                return parentProcessIDGetter(process);
            }
            finally
            {
                process.DisposeCurrent(disposeCurrent);
            }
        }

        public static Process GetParent(this Process process, bool disposeCurrent = false)
        {
            try
            {
                // GetProcessById throws ArgumentException when no running process has that ID,
                // e.g. the parent already exited. The returned Process is a new object that the
                // caller must dispose.
                return Process.GetProcessById(parentProcessIDGetter(process));
            }
            finally
            {
                process.DisposeCurrent(disposeCurrent);
            }
        }

        private static void DisposeCurrent(this Process process, bool disposeCurrent)
        {
            try
            {
                // Any exception from Dispose is swallowed so it cannot replace the return value or
                // an exception already leaving the caller's finally block.
                if (disposeCurrent && process is not null)
                {
                    process?.Dispose();
                }
            }
            // ignored
            catch (Exception) { }
        }
    }
} // namespace System.Diagnostics
#endif

namespace System.Configuration
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class SettingsBaseExtensions
    {
        /// <summary>
        /// Writes only the properties named in propertyNames, matched case-sensitively against each
        /// value's Name. With IsSynchronized set, the work runs under a lock on the settings
        /// instance, so concurrent Save calls on it run one at a time.
        /// </summary>
        public static void Save(this SettingsBase settings, params string[] propertyNames)
        {
            if (settings.IsSynchronized)
            {
                lock (settings)
                {
                    settings.SaveCore(propertyNames);
                }
            }
            else
            {
                settings.SaveCore(propertyNames);
            }
        }

        /// <summary>
        /// 设置升级(只第一次升级)
        /// </summary>
        /// <param name="settings"></param>
        public static void UpgradeOnce(this ApplicationSettingsBase settings)
        {
            // For LocalFileSettingsProvider the upgrade runs once per user config, tracked by a
            // hidden user-scoped "$Upgraded$" marker. Every other provider is upgraded on each
            // call.
            foreach (var provider in settings.Providers.OfType<IApplicationSettingsProvider>())
            {
                if (provider is LocalFileSettingsProvider localProvider)
                {
                    SettingsAttributeDictionary attributes = new() { { typeof(UserScopedSettingAttribute), new UserScopedSettingAttribute() } };

                    // The marker's default value is null, so a config that never stored it reads
                    // as not upgraded.
                    var property = new SettingsProperty("$Upgraded$", typeof(DateTime?), localProvider
                                                      , true
                                                      , default
                                                      , SettingsSerializeAs.Binary
                                                      , attributes
                                                      , default
                                                      , default);

                    if (settings.IsNotUpgraded(localProvider, property))
                    {
                        // The upgrade runs before the marker is written, so if it throws the
                        // marker stays unset and the next call tries again.
                        settings.Upgrade(provider);
                        settings.Upgraded(localProvider, property);
                    }
                }
                else
                {
                    settings.Upgrade(provider);
                }
            }
        }

        /// <summary>
        /// <inheritdoc cref="Save(System.Configuration.SettingsBase, string[])"/>
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="propertyNames"></param>
        private static void SaveCore(this SettingsBase settings, IEnumerable<string> propertyNames)
        {
            // Each provider receives only its own properties among the named ones; a provider with
            // no match is not called.
            foreach (SettingsProvider provider in settings.Providers)
            {
                var values = new SettingsPropertyValueCollection();

                foreach (SettingsPropertyValue item in settings.PropertyValues)
                {
                    if (ReferenceEquals(item.Property.Provider, provider) && propertyNames.Contains(item.Name))
                    {
                        values.Add(item);
                    }
                }

                if (values.Count > 0)
                {
                    provider.SetPropertyValues(settings.Context, values);
                }
            }

            // Clears IsDirty only on the values named in propertyNames; other values keep their
            // flags for a later save. With an empty list nothing is written or cleared.
            foreach (SettingsPropertyValue value in settings.PropertyValues)
            {
                if (propertyNames.Contains(value.Name))
                {
                    value.IsDirty = false;
                }
            }
        }

        /// <summary>
        /// 使用当前配置升级<paramref name="settings"/>
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="provider"></param>
        private static void Upgrade(this ApplicationSettingsBase settings, IApplicationSettingsProvider provider)
        {
            var collection = new SettingsPropertyCollection();

            foreach (SettingsProperty property in settings.Properties)
            {
                if (ReferenceEquals(property.Provider, provider))
                {
                    collection.Add(property);
                }
            }

            // The provider writes the previous version's values to its store only, leaving the
            // in-memory values stale until reloaded.
            provider.Upgrade(settings.Context, collection);

            settings.Reload(); // 需要重新加载到'ApplicationSettingsBase'中
        }

        /// <summary>
        /// 'true' 为 无升级, 反之升级
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="property"></param>
        private static bool IsNotUpgraded(this ApplicationSettingsBase settings, SettingsProvider provider, SettingsProperty property)
        {
            var collection = new SettingsPropertyCollection() { property };

            var values = provider.GetPropertyValues(settings.Context, collection);

            if (values is not null)
            {
                var value = values[property.Name];

                if (value is not null)
                {
                    // True when the provider has no stored marker, falls back to the default, or
                    // holds null.
                    return value.UsingDefaultValue || value.PropertyValue is null;
                }
            }

            return true;
        }

        private static void Upgraded(this ApplicationSettingsBase settings, SettingsProvider provider, SettingsProperty settingsProperty)
        {
            // IsDirty is set because LocalFileSettingsProvider writes only dirty values.
            SettingsPropertyValueCollection values = new()
            {
                new(settingsProperty) { IsDirty = true, PropertyValue = DateTime.Now },
            };

            provider.SetPropertyValues(settings.Context, values);
        }
    }
} // namespace System.Configuration

namespace System.Collections
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class IEnumerableExtensions
    {
        public static CollectionView ToCollectionView(this IEnumerable collection)
        {
            return new CollectionView(collection);
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class IListExtensions
    {
        public static ListCollectionView ToCollectionView(this IList list)
        {
            return new ListCollectionView(list);
        }
    }
}
