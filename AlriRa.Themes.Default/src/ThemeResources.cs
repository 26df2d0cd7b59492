using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
namespace AlriRa.Windows
{
    public sealed class ThemeResources : ResourceDictionary
    {
        /// <summary>Keys for Copyright information.</summary>
        public static readonly object CopyrightKey = "Copyright";
        /// <summary>Keys for Product information.</summary>
        public static readonly object ProductKey = "Product";
        static ThemeResources dictionary;
        public ThemeResources()
        {
            // Only one instance may be built; a second construction throws.
            if (dictionary != null)
            {
                throw new InvalidOperationException();
            }
            else
            {
                dictionary = this;
            }
            var assembly = typeof(ThemeResources).Assembly;
            var images = new System.Text.RegularExpressions.Regex(@"(?<Images>Images\/)(?<Segments>.+)\.(?<Extension>ico|bmp|gif|png|jpg|jpeg|tiff)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            var dictionaries = new System.Text.RegularExpressions.Regex(@"(?<Dictionaries>Dictionaries\/)(?<Segments>.+)\.(?<Extension>baml)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            using (var stream = assembly.GetManifestResourceStream(assembly.GetName(false).Name + ".g.resources"))
            using (var reader = new System.Resources.ResourceReader(stream))
            {
                // Requires the assembly to carry both AssemblyCopyright and AssemblyProduct
                // attributes.
                Additional(assembly);
                foreach (var entry in reader.OfType<System.Collections.DictionaryEntry>())
                {
                    // Entries with a non-string or empty key, or whose value is not a stream, are
                    // skipped.
                    if (entry.Key is string key && key.Length > 0 && entry.Value is System.IO.Stream resource)
                    {
                        // For example "Images/Toolbar/Save.png" matches with Segments
                        // "Toolbar/Save" and is stored under "Toolbar.Save".
                        if (TryTransformKey(key, images, out string transformedKey))
                        {
                            Add(transformedKey, BitmapFrame.Create(resource).Frozen());
                        }
                        else if (dictionaries.IsMatch(key))
                        {
                            // Only BAML whose root loads as a ResourceDictionary is merged; any
                            // other root is dropped.
                            using (var xamlReader = new System.Windows.Baml2006.Baml2006Reader(resource))
                                if (System.Windows.Markup.XamlReader.Load(xamlReader) is ResourceDictionary merged)
                                    MergedDictionaries.Add(merged);
                        }
                    }
                }
            }
        }
        void Additional(Assembly assembly)
        {
            Add(CopyrightKey, assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright);
            Add(ProductKey, assembly.GetCustomAttribute<AssemblyProductAttribute>().Product);
            foreach (AssemblyMetadataAttribute attribute in assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
            {
                // Each metadata attribute becomes an entry keyed by its own key string.
                Add(attribute.Key, attribute.Value);
            }
        }
        /// <summary>
        /// Creates the shared instance; a second call throws like a second construction.
        /// </summary>
        public static void Ensure() => new ThemeResources();
        /// <summary>
        /// The resolved value fills placeholder {0} of format.
        /// </summary>
        public static string Get(string format, object resourceKey) => string.Format(format, Get(resourceKey));
        public static object Get(object resourceKey)
        {
            if (dictionary != null)
                return dictionary[resourceKey] ?? Application.Current.TryFindResource(resourceKey);
            else
                throw new InvalidOperationException();
        }
        public static T Get<T>(object resourceKey)
        {
            if (dictionary == null)
                throw new InvalidOperationException();
            // A stored value that is not a T also falls back; that fallback result is cast to T,
            // so a value of another type throws.
            return dictionary[resourceKey] is T result ? result : (T)Application.Current.TryFindResource(resourceKey);
        }
        static bool TryTransformKey(string key, System.Text.RegularExpressions.Regex regex, out string resourceKey)
        {
            var match = regex.Match(key);
            if (match.Success)
                if (match.Groups["Segments"] is System.Text.RegularExpressions.Group group)
                {
                    // Percent-escapes are decoded and slashes become dots, so
                    // "Images/My%20Icons/a.png" gives "My Icons.a".
                    resourceKey = Uri.UnescapeDataString(group.Value).Replace('/', '.');
                    return true;
                }
            resourceKey = null;
            return false;
        }
    }
}
