/*
 * A read-only view over an observable collection that relays each non-null item's PropertyChanged
 * as one ItemPropertyChanged event raised by the view. Items present at construction are hooked at
 * once. After that, every source change reaches OnCollectionChanged, which unhooks removed items
 * and hooks added ones, and the subscribed list records which items carry the handler.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace System.Collections.ObjectModel
{
    /// <summary>
    /// Raised when a property of an item in the collection changes.
    /// </summary>
    public interface INotifyItemPropertyChanged<T> where T : INotifyPropertyChanged
    {
        event EventHandler<ItemPropertyChangedEventArgs<T>> ItemPropertyChanged;
    }

    /// <summary>
    /// A read-only view of an observable collection that also reports the property changes of
    /// the items it holds.
    /// </summary>
    public class ReadOnlyItemObservableCollection<T> : ReadOnlyObservableCollection<T>, INotifyItemPropertyChanged<T>
        where T : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds one entry per subscription: an item held twice is hooked twice and appears here
        /// twice, so its changes are relayed twice until both copies leave.
        /// </summary>
        private readonly List<T> subscribed = new List<T>();

        public event EventHandler<ItemPropertyChangedEventArgs<T>> ItemPropertyChanged;

        public ReadOnlyItemObservableCollection(ObservableCollection<T> list)
            : base(list)
        {
            Resubscribe();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            // A Reset carries no old items, so every hook is dropped and the current contents are
            // hooked afresh.
            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                Resubscribe();
            }
            else
            {
                if (args.OldItems is { } oldItems)
                {
                    foreach (T item in oldItems)
                    {
                        Unsubscribe(item);
                    }
                }
                if (args.NewItems is { } newItems)
                {
                    foreach (T item in newItems)
                    {
                        Subscribe(item);
                    }
                }
            }
            // Hooks are updated before the base raises CollectionChanged, so listeners already see
            // the new items wired.
            base.OnCollectionChanged(args);
        }

        protected virtual void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(this, new ItemPropertyChangedEventArgs<T>((T)sender, e));
        }

        private void Resubscribe()
        {
            // ToArray copies the list first because Unsubscribe removes from the list being
            // walked.
            foreach (T item in subscribed.ToArray())
            {
                Unsubscribe(item);
            }
            foreach (T item in Items)
            {
                Subscribe(item);
            }
        }

        private void Subscribe(T item)
        {
            if (item is not null)
            {
                item.PropertyChanged += OnItemPropertyChanged;
                subscribed.Add(item);
            }
        }

        private void Unsubscribe(T item)
        {
            if (item is not null && subscribed.Remove(item))
            {
                item.PropertyChanged -= OnItemPropertyChanged;
            }
        }
    }
}
