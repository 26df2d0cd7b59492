// Stand-in for Microsoft.Xaml.Behaviors: the Interaction.Triggers attached collection. It is created on first read, stored on the element and attached to it, so XAML adds items straight into it.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public static class Interaction
    {
        // Registered under another name than the XAML property, so XAML always goes through the getter below,
        // which creates and attaches the collection.
        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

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
