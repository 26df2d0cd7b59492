/*
 * Fluent helpers that turn on live filtering, grouping and sorting for a CollectionView that
 * supports live shaping and return the same view for chaining. Methods without the R suffix append
 * to the current lists, while R methods clear them first. The sorting helpers keep
 * SortDescriptions and LiveSortingProperties in step. Release clears an active filter and detaches
 * the view from its source. Further helpers empty a Frame's navigation stacks, navigate from a
 * Page, and call Popup's non-public Reposition through a delegate compiled once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Navigation;

#nullable enable
namespace System.Windows.Data
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class CollectionViewExtensions
    {
        public static TView LiveFiltering<TView>(this TView view, Predicate<object> filter, params string[] properties)
            where TView : CollectionView, ICollectionViewLiveShaping
        {
            view.Filter = filter;
            view.IsLiveFiltering = true;
            view.LiveFilteringProperties.AddRange(properties);

            return view;
        }

        public static TView LiveFilteringR<TView>(this TView view, Predicate<object> filter, params string[] properties)
               where TView : CollectionView, ICollectionViewLiveShaping
        {
            view.Filter = filter;
            view.IsLiveFiltering = true;
            // Clearing leaves exactly the given names as live filtering properties, whatever
            // earlier calls added.
            view.LiveFilteringProperties.Clear();
            view.LiveFilteringProperties.AddRange(properties);

            return view;
        }

        public static TView LiveGrouping<TView>(this TView view, params string[] properties)
               where TView : CollectionView, ICollectionViewLiveShaping
        {
            view.IsLiveGrouping = true;
            view.LiveGroupingProperties.AddRange(properties);

            return view;
        }

        public static TView LiveGroupingR<TView>(this TView view, params string[] properties)
               where TView : CollectionView, ICollectionViewLiveShaping
        {
            view.IsLiveGrouping = true;
            view.LiveGroupingProperties.Clear();
            view.LiveGroupingProperties.AddRange(properties);

            return view;
        }

        public static TView LiveSorting<TView>(this TView view, params SortDescription[] descriptions)
               where TView : CollectionView, ICollectionViewLiveShaping
        {
            view.IsLiveSorting = true;

            var sorts = view.SortDescriptions;
            var properties = view.LiveSortingProperties;

            // Each description adds its sort key and registers its property for live re-sorting,
            // e.g. SortDescription("Age", Descending) sorts by Age and re-sorts when an item's Age
            // changes.
            foreach (var item in descriptions)
            {
                sorts.Add(item);
                properties.Add(item.PropertyName);
            }

            return view;
        }

        public static TView LiveSortingR<TView>(this TView view, params SortDescription[] descriptions)
               where TView : CollectionView, ICollectionViewLiveShaping
        {
            view.IsLiveSorting = true;

            var sorts = view.SortDescriptions;
            var properties = view.LiveSortingProperties;

            // Both lists are cleared together so they stay matched; clearing only one would leave
            // live properties for sorts that no longer exist, or the reverse.
            sorts.Clear();
            properties.Clear();

            foreach (var item in descriptions)
            {
                sorts.Add(item);
                properties.Add(item.PropertyName);
            }

            return view;
        }

        public static TView LiveSorting<TView>(this TView view, params string[] properties)
            where TView : CollectionView, ICollectionViewLiveShaping
        {
            view.IsLiveSorting = true;

            var sorts = view.SortDescriptions;
            var source = view.LiveSortingProperties;

            foreach (var item in properties)
            {
                // Every name sorts ascending, in order: LiveSorting("Name", "Age") sorts by Name
                // and then by Age.
                sorts.Add(new SortDescription(item, ListSortDirection.Ascending));
                source.Add(item);
            }

            return view;
        }

        public static TView LiveSortingR<TView>(this TView view, params string[] properties)
            where TView : CollectionView, ICollectionViewLiveShaping
        {
            view.IsLiveSorting = true;

            var sorts = view.SortDescriptions;
            var source = view.LiveSortingProperties;

            sorts.Clear();
            source.Clear();

            foreach (var item in properties)
            {
                sorts.Add(new SortDescription(item, ListSortDirection.Ascending));
                source.Add(item);
            }

            return view;
        }

        public static TView Release<TView>(this TView view)
            where TView : CollectionView
        {
            // A null view is returned as null without any work.
            if (view is not null)
            {
                if (view.Filter is not null
                    &&
                    view.SourceCollection is not null)
                {
                    view.Filter = default;
                }

                // After this the view no longer follows changes to its source. The view itself is
                // still returned to the caller.
                view.DetachFromSourceCollection();
            }

            return view;
        }
    }
} // namespace System.Windows.Data

namespace System.Windows.Controls
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class FrameExtensions
    {
        [DebuggerStepThrough]
        public static void ClearStack(this Frame frame)
        {
            // The forward-stack result is discarded here.
            ClearBackStack(frame);
            ClearForwardStack(frame);
        }

        [DebuggerStepThrough]
        public static void ClearBackStack(this Frame frame)
        {
            // RemoveBackEntry drops the most recent entry each pass and returns null once the back
            // stack is empty, which ends the loop.
            while (frame.RemoveBackEntry() is not null)
            {
            }
        }

        [DebuggerStepThrough]
        public static bool ClearForwardStack(this Frame frame)
        {
            // The forward stack is cleared through the frame's NavigationService, and that call's
            // bool result is passed back unchanged.
            return NavigationExtensions.ClearForwardStack(frame.NavigationService);
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class PageExtensions
    {
        [DebuggerStepThrough]
        public static bool Navigate(this Page page, object root)
        {
            var service = page.NavigationService;

            // Returns false without navigating when the page has no NavigationService; otherwise
            // returns the service's own result.
            return service is not null && service.Navigate(root);
        }
    }
} // namespace System.Windows.Controls

namespace System.Windows.Controls.Primitives
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class PopupExtensions
    {
        /// <summary>
        /// The delegate is built once, when the type is initialized. If Popup has no such method,
        /// GetMethod returns null, the initializer throws, and every call fails with
        /// TypeInitializationException.
        /// </summary>
        private static readonly Action<Popup> reposition = typeof(Popup)
                                                          .GetMethod("Reposition",
                                                                     BindingFlags.Instance
                                                                     | BindingFlags.NonPublic)!
                                                          .CompileCaller<Action<Popup>>();

        public static void Reposition(this Popup popup)
        {
            // Each call goes straight to the cached delegate, with no reflection lookup.
            reposition(popup);
        }
    }
} // namespace System.Windows.Controls.Primitives
