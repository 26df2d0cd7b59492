// Stand-in for Microsoft.Xaml.Behaviors: the Interaction.Behaviors and Interaction.Triggers attached collections. Each is created on first read, stored on the element and attached to it, so XAML adds items straight into it.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public static class Interaction
    {
        // Registered under other names than the XAML properties, so XAML always goes through the getters below,
        // which create and attach the collection.
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

        /// <summary>The behaviours of <paramref name="obj"/>; an empty, attached collection on first read.</summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            ArgumentNullException.ThrowIfNull(obj);
            if (obj.GetValue(BehaviorsProperty) is not BehaviorCollection behaviors)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
                behaviors.Attach(obj);
            }
            return behaviors;
        }

        /// <summary>The triggers of <paramref name="obj"/>; an empty, attached collection on first read.</summary>
        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            ArgumentNullException.ThrowIfNull(obj);
            if (obj.GetValue(TriggersProperty) is not TriggerCollection triggers)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggersProperty, triggers);
                triggers.Attach(obj);
            }
            return triggers;
        }
    }
}
