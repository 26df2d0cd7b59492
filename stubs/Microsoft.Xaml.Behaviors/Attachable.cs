// Stand-in for Microsoft.Xaml.Behaviors: the attach/detach plumbing shared by behaviours, triggers and actions, and the collections that hold them. Items are Freezables kept in a property of the element, so bindings on them see the element's DataContext.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>Something that is attached to one object at a time.</summary>
    internal interface IAttachable
    {
        void Attach(DependencyObject associatedObject);

        void Detach();
    }

    /// <summary>
    /// Holds attachable items for one owner: items added while the collection is attached are attached at once,
    /// removed items are detached.
    /// </summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T> where T : DependencyObject
    {
        private readonly List<T> snapshot = new();

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        /// <summary>The object the items are attached to, or null.</summary>
        protected DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject owner)
        {
            if (ReferenceEquals(owner, AssociatedObject))
            {
                return;
            }
            if (AssociatedObject is not null)
            {
                throw new InvalidOperationException("The collection is already attached to another object.");
            }
            AssociatedObject = owner;
            foreach (T item in this)
            {
                ((IAttachable)item).Attach(owner);
            }
        }

        internal void Detach()
        {
            foreach (T item in this)
            {
                ((IAttachable)item).Detach();
            }
            AssociatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The snapshot mirrors the contents, so a Reset can detach what was there before.
            foreach (T item in snapshot)
            {
                if (!Contains(item) && AssociatedObject is not null)
                {
                    ((IAttachable)item).Detach();
                }
            }
            foreach (T item in this)
            {
                if (!snapshot.Contains(item) && AssociatedObject is not null)
                {
                    ((IAttachable)item).Attach(AssociatedObject);
                }
            }
            snapshot.Clear();
            snapshot.AddRange(this);
        }

        protected override bool FreezeCore(bool isChecking) => false;
    }

    /// <summary>Base of the attachable Freezables: one associated object, hooks on attach and detach.</summary>
    public abstract class AttachableObject : Animatable, IAttachable
    {
        internal AttachableObject()
        {
        }

        /// <summary>The object this is attached to, or null.</summary>
        public DependencyObject AssociatedObject { get; private set; }

        /// <summary>The type an associated object must be of.</summary>
        internal virtual Type AssociatedType => typeof(DependencyObject);

        void IAttachable.Attach(DependencyObject associatedObject)
        {
            if (ReferenceEquals(associatedObject, AssociatedObject))
            {
                return;
            }
            if (AssociatedObject is not null)
            {
                throw new InvalidOperationException($"{GetType().Name} is already attached to another object.");
            }
            if (associatedObject is not null && !AssociatedType.IsInstanceOfType(associatedObject))
            {
                throw new InvalidOperationException($"{GetType().Name} can only be attached to a {AssociatedType.Name}, not to a {associatedObject.GetType().Name}.");
            }
            AssociatedObject = associatedObject;
            OnAttached();
        }

        void IAttachable.Detach()
        {
            if (AssociatedObject is null)
            {
                return;
            }
            OnDetaching();
            AssociatedObject = null;
        }

        /// <summary>Called after <see cref="AssociatedObject"/> is set.</summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>Called before <see cref="AssociatedObject"/> is cleared.</summary>
        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());

        protected override bool FreezeCore(bool isChecking) => false;
    }
}
