/*
 * Adds bulk replacement and item-level change tracking on top of ObservableCollection.
 * BulkObservableCollection writes ranges straight into the wrapped list and then raises a single
 * Reset. ItemObservableCollection builds on that: on each Reset it re-subscribes to the
 * PropertyChanged event of every current item, on other actions it updates subscriptions item by
 * item, and it forwards each item change as ItemPropertyChanged, carrying any Source from
 * SourcedPropertyChangedEventArgs. Refresh forces OnCollectionReset on any ObservableCollection
 * through a delegate cached per element type.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

#nullable enable
namespace System.Collections.ObjectModel
{
    /// <see href="https://github.com/dotnet/corefx/blob/master/src/System.ObjectModel/src/System/Collections/ObjectModel/ObservableCollection.cs"/>
    public class BulkObservableCollection<T> : ObservableCollection<T>
    {
        public BulkObservableCollection()
        {
        }

        public BulkObservableCollection(List<T> list)
            : base(list)
        {
        }

        public BulkObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public void AddRange(IEnumerable<T> items)
        {
            // Writing through Items goes around InsertItem, so adding n items raises no per-item
            // events. The three notifications below then tell bindings once that Count, the
            // indexer and the whole list changed.
            Items.AddRange(items);

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs($"Item[]"));
            // Reset carries no item lists, so a listener reloads once instead of handling n Add
            // events. ItemObservableCollection depends on this Reset to resubscribe its items.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Reset(IEnumerable<T> items)
        {
            // Items.Clear also raises nothing, so replacing the contents produces one Reset from
            // AddRange rather than a Reset followed by per-item events.
            Items.Clear();
            AddRange(items);
        }
    }
}

namespace System.Collections.ObjectModel
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class CollectionExtensions
    {
        public static ListCollectionView ToCollectionView<T>(this Collection<T> collection)
        {
            return new ListCollectionView(collection);
        }
    }

    public sealed class ItemPropertyChangedEventArgs<T> : PropertyChangedEventArgs
        where T : INotifyPropertyChanged
    {
        public T Item { get; }

        public string? Source { get; }

        public ItemPropertyChangedEventArgs(T item, PropertyChangedEventArgs e)
            : base(e.PropertyName)
        {
            Item = item;

            // Source stays null unless the item raised a SourcedPropertyChangedEventArgs.
            Source = (e as SourcedPropertyChangedEventArgs)?.Source;
        }
    }

    public class ItemObservableCollection<T> : BulkObservableCollection<T>, INotifyItemPropertyChanged<T>
        where T : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event EventHandler<ItemPropertyChangedEventArgs<T>>? ItemPropertyChanged;

        /// <summary>
        /// Holds the items currently hooked, so a Reset can unhook the same instances even after
        /// they have left Items. Its initializer runs before the base constructor, so the list
        /// already exists when the constructors below raise Reset.
        /// </summary>
        private readonly List<T> subscribedItems = new();

        public ItemObservableCollection() { }

        public ItemObservableCollection(List<T> list)
          : base(list)
        {
            // The base constructor fills Items without raising events, so this Reset is what makes
            // OnCollectionChanged subscribe to the initial items.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs($"Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public ItemObservableCollection(IEnumerable<T> collection)
          : base(collection)
        {
            // As above, the Reset subscribes every item passed in.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs($"Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }


        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Reset events carry no item lists, so previously subscribed items are unsubscribed
            // and every current item is resubscribed. Removing first keeps one handler per item
            // even if it was already subscribed.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var oldItem in subscribedItems)
                {
                    WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(oldItem, "PropertyChanged", OnItemPropertyChanged);
                }

                subscribedItems.Clear();

                foreach (var item in Items)
                {
                    if (item is not null)
                    {
                        WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(item, "PropertyChanged", OnItemPropertyChanged);
                        WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(item, "PropertyChanged", OnItemPropertyChanged);
                        subscribedItems.Add(item);
                    }
                }
            }
            else
            {
                // Replace fills both lists, so the new item is hooked before the old one is
                // unhooked. Move lists the same item in both, so its entry in subscribedItems is
                // added and then removed, leaving the count unchanged.
                if (e.NewItems is { } newItems)
                {
                    foreach (var newItem in newItems)
                    {
                        // A null entry fails the type test and is skipped, as in the Reset branch.
                        if (newItem is T t)
                        {
                            // The handler is attached through WeakEventManager, so an item does
                            // not keep the collection alive.
                            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(t, "PropertyChanged", OnItemPropertyChanged);
                            subscribedItems.Add(t);
                        }
                    }
                }

                if (e.OldItems is { } oldItems)
                {
                    foreach (var oldItem in oldItems)
                    {
                        if (oldItem is T t)
                        {
                            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(t, "PropertyChanged", OnItemPropertyChanged);
                            subscribedItems.Remove(t);
                        }
                    }
                }
            }

            // Subscriptions are updated before listeners see the change, so a handler that edits a
            // newly added item already gets ItemPropertyChanged for it.
            base.OnCollectionChanged(e);
        }

        protected virtual void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // sender is the item that raised PropertyChanged, cast back to T. The event's own
            // sender is this collection, so listeners get both.
            ItemPropertyChanged?.Invoke(this, new ItemPropertyChangedEventArgs<T>((T)sender, e));
        }
    }

    /// <summary>
    /// <para><see href="http://stackoverflow.com/a/2632478"/></para>
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Holds one compiled caller per element type. The values are stored as IPayload because a
        /// single dictionary must hold delegates of different generic types.
        /// </summary>
        private static readonly Dictionary<Type, IPayload> cached = new();

        public static void Refresh<T>(this ObservableCollection<T> collection)
        {
            if (!cached.TryGetValue(typeof(T), out var payload))
            {
                // If ObservableCollection<T> has no non-public OnCollectionReset, GetMethod
                // returns null and this line throws NullReferenceException.
                payload = new Payload<T>(typeof(ObservableCollection<T>)
                                        .GetMethod("OnCollectionReset",
                                                   BindingFlags.NonPublic
                                                   | BindingFlags.Instance)!
                                        .CompileCaller<Action<ObservableCollection<T>>>());

                cached[typeof(T)] = payload;
            }

            payload.Invoke(collection);
        }

        private readonly struct Payload<T> : IPayload
        {
            private readonly Action<ObservableCollection<T>> action;

            public Payload(Action<ObservableCollection<T>> action)
            {
                this.action = action;
            }

            void IPayload.Invoke(object collection)
            {
                // The typeof(T) key guarantees that the collection passed in has this element
                // type, so the cast holds.
                action((ObservableCollection<T>)collection);
            }
        }

        private interface IPayload
        {
            void Invoke(object collection);
        }
    }
}

namespace System.Collections.ObjectModel
{
    /// <summary>
    /// <see cref="ReadOnlyCollection{T}"/>
    /// </summary>
    public static class ReadOnlyCollection
    {
        /// <summary>
        /// 调用一个空的只读集合。
        /// </summary>
        public static ReadOnlyCollection<T> Empty<T>() => new(Array.Empty<T>());
    }

    /// <summary>
    /// <see cref="ReadOnlyDictionary{TKey, TValue}"/>
    /// </summary>
    public static class ReadOnlyDictionary
    {
        /// <summary>
        /// 调用一个空的只读集合。
        /// </summary>
        public static ReadOnlyDictionary<TKey, TValue> Empty<TKey, TValue>()
            where TKey : notnull
            => new(new Dictionary<TKey, TValue>());
    }
}
