/*
 * Base for panels that realize containers for one page of the owning ItemsControl's items at a
 * time. Page size and the one-based page index are inherited from an ancestor, and a change to
 * either triggers a new measure. MeasureOverride works out the item range, has the
 * ItemContainerGenerator realize those containers in item order, then removes every other child
 * and recycles or releases it. OnItemsChanged keeps the children in step with removed, moved and
 * replaced items. With DynamicRenderable on, data items implementing IRenderable are flagged while
 * their container is a child.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AlriRa.Windows.Controls
{
    /// <summary>
    /// Provides a panel that measures and arranges child content on the single page.
    /// </summary>
    public abstract class PagedPanel : VirtualizingPanel
    {
        /// <summary>
        /// Identifies the <see cref="DynamicRenderable"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DynamicRenderableProperty =
            DependencyProperty.Register("DynamicRenderable", typeof(bool),
                typeof(PagedPanel), new PropertyMetadata(BooleanBoxes.FalseBox));

        /// <summary>
        /// Takes its value from PagedViewer's page size by inheritance; a change remeasures so the
        /// new range is realized.
        /// </summary>
        private static readonly DependencyProperty PageSizeProperty =
            PagedViewer.PageSizeProperty.AddOwner(typeof(PagedPanel), new FrameworkPropertyMetadata(Int32Boxes.NineBox,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private static readonly DependencyProperty PageIndexProperty =
            PagedViewer.PageIndexProperty.AddOwner(typeof(PagedPanel), new FrameworkPropertyMetadata(Int32Boxes.OneBox,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private int PageSize => (int)GetValue(PageSizeProperty);

        private int PageIndex => (int)GetValue(PageIndexProperty);

        /// <summary>
        /// Gets or sets the value indicating whether the <see cref="PagedPanel.InternalChildren"/>
        /// can be specified to the renderable state to improve performance and memory usage.
        /// </summary>
        public bool DynamicRenderable { get => (bool)GetValue(DynamicRenderableProperty); set => SetValue(DynamicRenderableProperty, value.Box()); }

        /// <summary>
        /// Initializes a new instance of the <see cref="PagedPanel" /> class.
        /// </summary>
        protected PagedPanel()
        {
        }

        /// <inheritdoc/>
        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Remove and Move both take the affected children out at their old slot; Add and
                // Reset are left to the base call.
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Move:
                    RemoveChildren(e);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    ReplaceChildren(e);
                    break;
            }

            base.OnItemsChanged(sender, e);
        }

        /// <inheritdoc/>
        protected override Size MeasureOverride(Size availableSize)
        {
            // An unbounded size realizes nothing and reports an empty size.
            if (double.IsInfinity(availableSize.Width) || double.IsInfinity(availableSize.Height))
                return Size.Empty;

            if (InvalidateIndex(out int startIndex, out int endIndex))
            {
                var children = InternalChildren;
                var generator = ItemContainerGenerator;
                var groupGenerator = generator as ItemContainerGenerator;
                // Example: on the first page with nothing realized, this gives (-1, 1). A nonzero
                // offset counts from the realized item before it, so childIndex becomes 0 and new
                // containers go to the front.
                var startPosition = generator.GeneratorPositionFromIndex(startIndex);

                // Passing true makes the generator hand back containers that already exist, with
                // newlyCreated false, so they are not prepared or inserted twice.
                using (generator.StartAt(startPosition, GeneratorDirection.Forward, true))
                {
                    int childIndex = startPosition.Offset == 0 ? startPosition.Index : startPosition.Index + 1;
                    bool dynamicRenderable = DynamicRenderable;

                    for (int index = startIndex; index <= endIndex; index++, childIndex++)
                    {
                        bool newlyCreated;
                        if (generator.GenerateNext(out newlyCreated) is UIElement item)
                        {
                            if (newlyCreated)
                            {
                                generator.PrepareItemContainer(item);
                                // Inserting at childIndex keeps children in item order, which
                                // CleanupChildren relies on.
                                if (childIndex < children.Count)
                                    InsertInternalChild(childIndex, item);
                                else
                                    AddInternalChild(item);
                            }

                            // Every item on the page is flagged, including ones realized earlier.
                            if (dynamicRenderable)
                            {
                                if (groupGenerator.ItemFromContainer(item) is IRenderable renderable)
                                    renderable.IsRenderable = true;
                            }
                        }
                    }

                    // Runs after generation, so the length covers the old page's children and the
                    // new ones.
                    CleanupChildren(generator, children.Count, startIndex, endIndex);
                }
            }

            return availableSize;
        }

        private void RemoveChildren(ItemsChangedEventArgs e)
        {
            int itemUICount = e.ItemUICount;

            // ItemUICount counts the affected realized containers; zero means the children need no
            // change.
            if (itemUICount <= 0)
                return;

            // Move reads the old position, where the containers still sit.
            var position = e.Action == NotifyCollectionChangedAction.Move ? e.OldPosition : e.Position;
            int childIndex = position.Offset == 0 ? position.Index : position.Index + 1;

            if (childIndex < InternalChildren.Count)
                RemoveChildRange(childIndex, itemUICount);
        }

        private void ReplaceChildren(ItemsChangedEventArgs e)
        {
            int itemUICount = e.ItemUICount;

            if (itemUICount <= 0)
                return;

            var position = e.Position;
            var children = InternalChildren;
            var generator = ItemContainerGenerator;

            using (generator.StartAt(position, GeneratorDirection.Forward, true))
            {
                int index = position.Index;
                for (int count = 0; count < itemUICount; count++)
                {
                    if (generator.GenerateNext(out bool newlyCreated) is UIElement child)
                    {
                        // Each regenerated container takes the slot of the one it replaces, so
                        // children keep item order.
                        children.SetInternal(index + count, child);
                        generator.PrepareItemContainer(child);
                    }
                }
            }
        }

        private bool InvalidateIndex(out int startIndex, out int endIndex)
        {
            if (ItemsControl.GetItemsOwner(this) is ItemsControl owner && owner.Items is ItemCollection items)
            {
                int itemCount = items.Count;

                if (itemCount > 0)
                {
                    int pageSize = PageSize;
                    // Example: PageSize 9, PageIndex 2, 12 items gives startIndex 9 and an
                    // inclusive endIndex of min(12, 18) - 1 = 11.
                    startIndex = (PageIndex - 1) * pageSize;
                    endIndex = startIndex + pageSize;
                    endIndex = Math.Min(itemCount, endIndex) - 1;
                    return true;
                }
            }

            startIndex = endIndex = -1;
            return false;
        }

        private void CleanupChildren(IItemContainerGenerator generator, int length, int startIndex, int endIndex)
        {
            // Example: from page 1 (items 0 to 8 at offsets 0 to 8) to page 2 of 12 items, items 9
            // to 11 land at offsets 9 to 11. Offsets 0 to 8 fall outside, so the value drops from
            // 3 to 0 and nine children go. Going back, it starts at 9 and offsets 9 to 11 go.
            int cleanupIndex = 1 + endIndex - startIndex;
            int cleanupCount = 0;
            for (int offset = 0; offset < length; offset++)
            {
                // Offset 0 names the realized container itself, so each child is asked which item
                // index it shows.
                var position = new GeneratorPosition(offset, 0);
                int index = generator.IndexFromGeneratorPosition(position);

                if (index < startIndex || index > endIndex)
                {
                    if (cleanupIndex > offset) cleanupIndex = offset;

                    cleanupCount++;
                }
            }

            if (cleanupIndex > -1 && cleanupCount > 0)
            {
                RemoveChildRange(cleanupIndex, cleanupCount);

                // In Recycling mode the generator keeps the removed containers for reuse;
                // otherwise it discards them.
                if (GetVirtualizationMode(this) == VirtualizationMode.Recycling)
                {
                    var recycle = (IRecyclingItemContainerGenerator)generator;
                    recycle.Recycle(new GeneratorPosition(cleanupIndex, 0), cleanupCount);
                }
                else
                {
                    generator.Remove(new GeneratorPosition(cleanupIndex, 0), cleanupCount);
                }
            }
        }

        private void RemoveChildRange(int cleanupIndex, int cleanupCount)
        {
            // Clears the flag on each data item whose container is about to leave, which undoes
            // what MeasureOverride set.
            if (DynamicRenderable)
            {
                var children = InternalChildren;
                var groupGenerator = ItemContainerGenerator as ItemContainerGenerator;
                for (int offset = 0, index = cleanupIndex; offset < cleanupCount; offset++, index++)
                {
                    if (groupGenerator.ItemFromContainer(children[index]) is IRenderable renderable)
                        renderable.IsRenderable = false;
                }
            }

            RemoveInternalChildRange(cleanupIndex, cleanupCount);
        }
    }
}
