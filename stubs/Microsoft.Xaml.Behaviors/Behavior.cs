// Stand-in for Microsoft.Xaml.Behaviors: Behavior and Behavior<T>, attached through Interaction.Behaviors; OnAttached and OnDetaching run for real.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>A piece of reusable logic attached to one object.</summary>
    public abstract class Behavior : AttachableObject
    {
        internal Behavior()
        {
        }
    }

    /// <summary>A behaviour for objects of type <typeparamref name="T"/>.</summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
        {
        }

        /// <summary>The object this behaviour is attached to, or null.</summary>
        protected new T AssociatedObject => (T)base.AssociatedObject;

        internal override Type AssociatedType => typeof(T);
    }

    /// <summary>The behaviours of one object.</summary>
    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        internal BehaviorCollection()
        {
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }
}
