using System.ComponentModel;

namespace System.Windows.Markup;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class IServiceProviderExtensions
{
    /// <summary>
    /// The service of type T, or null when the provider has none.
    /// </summary>
    public static T? GetService<T>(this IServiceProvider serviceProvider) where T : class => serviceProvider.GetService(typeof(T)) as T;
}
