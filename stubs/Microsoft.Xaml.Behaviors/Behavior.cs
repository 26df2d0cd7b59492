// Stand-in for Microsoft.Xaml.Behaviors: Behavior and Behavior<T>, the base of the code's own behaviours; OnAttached and OnDetaching run for real when one is attached.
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
}
