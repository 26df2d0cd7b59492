using System.ComponentModel;
using System.Reflection;

namespace System.Windows.Controls;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class UIElementCollectionExtensions
{
    /// <summary>
    /// The collection's non-public SetInternal, which replaces a child without the checks the
    /// public indexer makes for generated panels.
    /// </summary>
    private static readonly Action<UIElementCollection, int, UIElement> setInternal = typeof(UIElementCollection)
                                                                                       .GetMethod("SetInternal", BindingFlags.NonPublic | BindingFlags.Instance)!
                                                                                       .CompileCaller<Action<UIElementCollection, int, UIElement>>();

    public static void SetInternal(this UIElementCollection collection, int index, UIElement element)
    {
        setInternal(collection, index, element);
    }
}
