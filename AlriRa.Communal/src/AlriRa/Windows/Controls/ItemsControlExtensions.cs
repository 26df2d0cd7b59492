using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace AlriRa.Windows.Controls
{
    /// <summary>
    /// Provides extension methods for <see cref="ItemsControl"/>.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ItemsControlExtensions
    {
        // internal ScrollViewer ScrollHost { get; }
        private static readonly Func<ItemsControl, ScrollViewer> scrollHostGetter =
            typeof(ItemsControl).GetProperty("ScrollHost", BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.NonPublic).CompileGetter<ItemsControl, ScrollViewer>();

        /// <summary>
        /// Gets the scroll viewer on an <see cref="ItemsControl"/>.
        /// </summary>
        /// <param name="itemsOwner">The <see cref="ItemsControl"/> from which to get the scroll viewer.</param>
        /// <returns>The <see cref="ScrollViewer"/> and <see langword="null"/> if not found.</returns>
        public static ScrollViewer GetScrollHost(this ItemsControl itemsOwner) => scrollHostGetter(itemsOwner);
    }
}
