/*
 * Fluent helpers that change an ICollectionView's sorting, grouping or filter in place and return
 * the same view, so calls can be chained, e.g.
 * view.AddSortDescription("Name").ResetGroupDescriptions("Category"). The generic TView overloads
 * keep the concrete view type through a chain, while the single-type-argument overloads return the
 * interface. Add methods append to the existing descriptions and Reset methods clear them first.
 * The file also wraps an IBindingList in a BindingListCollectionView, defines change args that
 * carry a Source string, and reads the DescriptionAttribute text of an enum value.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Data;

#nullable enable
namespace System.ComponentModel
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class IBindingListExtensions
    {
        public static BindingListCollectionView ToCollectionView(this IBindingList list)
        {
            return new BindingListCollectionView(list);
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ICollectionViewExtensions
    {
        [DebuggerStepThrough]
        public static TView AddSortDescription<TView>(this TView view, string propertyName
                                                    , ListSortDirection direction = ListSortDirection.Ascending)
            where TView : ICollectionView
        {
            // Appends, so keys added earlier stay primary:
            // AddSortDescription("A").AddSortDescription("B") sorts by A and breaks ties by B.
            view.SortDescriptions.Add(new SortDescription(propertyName, direction));
            return view;
        }

        [DebuggerStepThrough]
        public static TView ResetGroupDescriptions<TView>(this TView view
                                                        , params GroupDescription[] groupDescriptions)
            where TView : ICollectionView
        {
            // Clearing first replaces the whole grouping; with no arguments the view ends up
            // ungrouped.
            view.GroupDescriptions.Clear();
            view.GroupDescriptions.AddRange(groupDescriptions);
            return view;
        }

        [DebuggerStepThrough]
        public static TView AddGroupDescriptions<TView>(this TView view
                                                      , params GroupDescription[] groupDescriptions)
            where TView : ICollectionView
        {
            // Each added description forms a further, inner grouping level below the existing
            // ones.
            view.GroupDescriptions.AddRange(groupDescriptions);
            return view;
        }

        [DebuggerStepThrough]
        public static TView ResetGroupDescriptions<TView>(this TView view
                                                        , params string[] propertyNames)
            where TView : ICollectionView
        {
            view.GroupDescriptions.Clear();

            foreach (var item in propertyNames)
            {
                // Names become levels in order, so the first name is the outermost grouping.
                view.GroupDescriptions.Add(new Windows.Data.PropertyGroupDescription(item));
            }

            return view;
        }

        [DebuggerStepThrough]
        public static TView AddGroupDescriptions<TView>(this TView view
                                                      , params string[] propertyNames)
            where TView : ICollectionView
        {
            foreach (var item in propertyNames)
            {
                view.GroupDescriptions.Add(new Windows.Data.PropertyGroupDescription(item));
            }

            return view;
        }

        [DebuggerStepThrough]
        public static TView SetFilter<TView>(this TView view, Predicate<object>? filter)
            where TView : ICollectionView
        {
            // Passing null removes filtering. A view whose CanFilter is false throws
            // NotSupportedException here.
            view.Filter = filter;
            return view;
        }

        [DebuggerStepThrough]
        public static TView ResetGroupDescriptions<TView, T>(this TView view)
            where TView : ICollectionView
            where T : GroupDescription, new()
        {
            view.GroupDescriptions.Clear();
            // T is created through its parameterless constructor, so it must group correctly with
            // its default settings.
            view.GroupDescriptions.Add(new T());
            return view;
        }

        [DebuggerStepThrough]
        public static TView AddGroupDescription<TView, T>(this TView view)
            where TView : ICollectionView
            where T : GroupDescription, new()
        {
            view.GroupDescriptions.Add(new T());
            return view;
        }

        [DebuggerStepThrough]
        public static ICollectionView ResetGroupDescriptions<T>(this ICollectionView view)
            where T : GroupDescription, new()
        {
            // Chosen when the caller gives one type argument, e.g.
            // view.ResetGroupDescriptions<MyGroup>(); the result is typed as ICollectionView.
            view.GroupDescriptions.Clear();
            view.GroupDescriptions.Add(new T());
            return view;
        }

        [DebuggerStepThrough]
        public static ICollectionView AddGroupDescription<T>(this ICollectionView view)
            where T : GroupDescription, new()
        {
            view.GroupDescriptions.Add(new T());
            return view;
        }
    }

    /// <summary>
    /// Carries a Source string beside the property name. ItemPropertyChangedEventArgs copies it
    /// when an item raises this type.
    /// </summary>
    public sealed class SourcedPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public string Source { get; }

        public SourcedPropertyChangedEventArgs(string source, string propertyName)
            : base(propertyName)
        {
            Source = source;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class EnumExtensions
    {
        public static string? ToDescription(this Enum @enum)
        {
            // The lookup goes by the name from ToString, so a value with no single member, such as
            // an undefined 5 (ToString "5") or a combined flags value "A, B", matches nothing and
            // yields null.
            var members = @enum.GetType().GetMember(@enum.ToString());

            if (members is { Length: > 0 })
            {
                var attributes = members[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attributes is { Length: > 0 })
                {
                    return ((DescriptionAttribute)attributes[0]).Description;
                }
            }

            return null;
        }
    }
}
