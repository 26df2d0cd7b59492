/*
 * Adds attached properties that change how a ListBox selects. Once IsEnabledMouseDragSelection is
 * false, a MouseMove handler drops the list box's own mouse capture. IsEnabledSelectAll hooks
 * SelectionChanged so that IsSelectedAll follows whether every item is selected. Setting
 * IsSelectedAll in turn calls SelectAll or UnselectAll. The private CanUnselectAll flag, kept per
 * list box, sits between these two directions so that a change coming from one side does not rerun
 * the other side's action. Handlers go through WeakEventManager.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace AlriRa.Windows.Controls
{
    public static class ListBoxService
    {
        /// <summary>
        /// Defaults to true, so plain ListBox behaviour stays until a false is set.
        /// </summary>
        public static readonly DependencyProperty IsEnabledMouseDragSelectionProperty =
            DependencyProperty.RegisterAttached("IsEnabledMouseDragSelection", typeof(bool), typeof(ListBoxService),
                new PropertyMetadata(BooleanBoxes.TrueBox, OnIsEnabledMouseDragSelectionChanged));

        /// <summary>
        /// Only while this is true does IsSelectedAll follow user clicks; setting IsSelectedAll
        /// still works without it.
        /// </summary>
        public static readonly DependencyProperty IsEnabledSelectAllProperty =
            DependencyProperty.RegisterAttached("IsEnabledSelectAll", typeof(bool), typeof(ListBoxService),
                new PropertyMetadata(BooleanBoxes.FalseBox, OnIsEnabledSelectAllChanged));

        /// <summary>
        /// Works as both input and output: true selects every item, and false clears the selection
        /// only when the flag below is armed. The handler writes it with SetCurrentValue, so a
        /// binding on it survives.
        /// </summary>
        public static readonly DependencyProperty IsSelectedAllProperty =
            DependencyProperty.RegisterAttached("IsSelectedAll", typeof(bool), typeof(ListBoxService),
                new PropertyMetadata(BooleanBoxes.FalseBox, OnIsSelectedAllChanged));

        /// <summary>
        /// True means the all-selected state came with IsSelectedAll already true, so a later false
        /// must call UnselectAll; false means a false IsSelectedAll leaves the selection alone.
        /// </summary>
        private static readonly DependencyProperty CanUnselectAllProperty =
            DependencyProperty.RegisterAttached("CanUnselectAll", typeof(bool), typeof(ListBoxService),
                new PropertyMetadata(BooleanBoxes.FalseBox));

        public static bool GetIsEnabledMouseDragSelection(this ListBox obj)
        {
            return (bool)obj.GetValue(IsEnabledMouseDragSelectionProperty);
        }

        public static void SetIsEnabledMouseDragSelection(this ListBox obj, bool value)
        {
            obj.SetValue(IsEnabledMouseDragSelectionProperty, value.Box());
        }

        public static bool GetIsEnabledSelectAll(this ListBox obj)
        {
            return (bool)obj.GetValue(IsEnabledSelectAllProperty);
        }

        public static void SetIsEnabledSelectAll(this ListBox obj, bool value)
        {
            obj.SetValue(IsEnabledSelectAllProperty, value.Box());
        }

        public static bool GetIsSelectedAll(this ListBox obj)
        {
            return (bool)obj.GetValue(IsSelectedAllProperty);
        }

        public static void SetIsSelectedAll(this ListBox obj, bool value)
        {
            obj.SetValue(IsSelectedAllProperty, value.Box());
        }

        private static bool GetCanUnselectAll(this ListBox obj)
        {
            return (bool)obj.GetValue(CanUnselectAllProperty);
        }

        private static void SetCanUnselectAll(this ListBox obj, bool value)
        {
            obj.SetValue(CanUnselectAllProperty, value.Box());
        }

        /// <summary>
        /// This runs only on a change. The default is true, so the MouseMove handler is attached
        /// only once the value is set to false.
        /// </summary>
        private static void OnIsEnabledMouseDragSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListBox obj)
            {
                if ((bool)e.NewValue)
                    WeakEventManager<UIElement, MouseEventArgs>.RemoveHandler(obj, "MouseMove", ListBox_MouseMove);
                else
                    WeakEventManager<UIElement, MouseEventArgs>.AddHandler(obj, "MouseMove", ListBox_MouseMove);
            }
        }

        private static void OnIsEnabledSelectAllChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListBox obj)
            {
                if ((bool)e.NewValue)
                {
                    WeakEventManager<Selector, SelectionChangedEventArgs>.AddHandler(obj, "SelectionChanged", ListBox_SelectionChanged);
                }
                else
                {
                    WeakEventManager<Selector, SelectionChangedEventArgs>.RemoveHandler(obj, "SelectionChanged", ListBox_SelectionChanged);

                    // The flag is cleared first so the change callback raised next sees it false
                    // and keeps the current selection instead of unselecting.
                    obj.SetCanUnselectAll(false);
                    obj.SetIsSelectedAll(false);
                }
            }
        }

        private static void OnIsSelectedAllChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListBox obj)
            {
                bool canUnselectAll = obj.GetCanUnselectAll();
                if ((bool)e.NewValue)
                {
                    // Example: 3 items with 2 selected and a binding sets true. The flag is false,
                    // so SelectAll selects the third item and the flag is armed. The
                    // SelectionChanged raised inside SelectAll writes the same true, which raises
                    // no further callback.
                    if (!canUnselectAll)
                    {
                        obj.SelectAll();
                        obj.SetCanUnselectAll(true);
                    }
                }
                else
                {
                    // A false that comes from the user deselecting an item arrives with the flag
                    // already disarmed by the handler, so only a false set from outside clears.
                    if (canUnselectAll)
                    {
                        obj.UnselectAll();
                        obj.SetCanUnselectAll(false);
                    }
                }
            }
        }

        private static void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListBox obj)
            {
                // An empty list box counts as all selected, since 0 equals 0.
                bool isSelectedAll = obj.SelectedItems.Count == obj.Items.Count;

                // A single add that completes the selection arms the flag, so the IsSelectedAll of
                // true set next does not call SelectAll again. Any removal that breaks it
                // disarms the flag, so the false set next keeps the remaining items selected.
                if (isSelectedAll && e.AddedItems.Count == 1)
                    obj.SetCanUnselectAll(true);
                else if (!isSelectedAll)
                    obj.SetCanUnselectAll(false);

                obj.SetCurrentValue(IsSelectedAllProperty, isSelectedAll);
            }
        }

        private static void ListBox_MouseMove(object sender, MouseEventArgs e)
        {
            // Releases the capture only when this list box holds it; a capture owned by another
            // element is left alone.
            if (Mouse.Captured == sender as UIElement)
                Mouse.Capture(null, CaptureMode.Element);
        }
    }
}
