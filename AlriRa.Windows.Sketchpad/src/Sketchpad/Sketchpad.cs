using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AlriRa.Windows.Sketchpad;

/// <summary>
/// 画板。显示 <see cref="ItemsControl.ItemsSource"/> 中的部件。
/// </summary>
/// <remarks>
/// Every <see cref="SketchpadObject"/> in the items gets a <see cref="SketchpadGadgetItem"/>
/// container, and the containers share one <see cref="Primitives.SketchpadGadgetPanel"/>
/// (the items panel of the default style in Themes/Generic.xaml). While the Sketchpad is loaded,
/// each object in its items has had <see cref="SketchpadObject.OnLoaded"/> called once, and
/// <see cref="SketchpadObject.OnUnloaded"/> is called when it leaves the items or the Sketchpad
/// is unloaded.
/// </remarks>
[StyleTypedProperty(Property = nameof(ItemContainerStyle), StyleTargetType = typeof(SketchpadGadgetItem))]
public class Sketchpad : ItemsControl
{
    /// <summary>
    /// 标识 <see cref="IsExpanded"/> 依赖项属性。
    /// </summary>
    public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
        nameof(IsExpanded), typeof(bool), typeof(Sketchpad), new FrameworkPropertyMetadata(BooleanBoxes.TrueBox));

    /// <summary>
    /// Objects whose OnLoaded has been called and whose OnUnloaded has not, in loading order.
    /// Compared by reference, so an object listed twice in the items is loaded once.
    /// </summary>
    private readonly List<SketchpadObject> _loaded = new();

    static Sketchpad()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(Sketchpad), new FrameworkPropertyMetadata(typeof(Sketchpad)));
    }

    /// <summary>
    /// 初始化 <see cref="Sketchpad"/> 类的新实例。
    /// </summary>
    public Sketchpad()
    {
        Loaded += OnSketchpadLoaded;
        Unloaded += OnSketchpadUnloaded;
    }

    /// <summary>
    /// 获取或设置画板是否展开。默认为 <see langword="true"/>。
    /// </summary>
    public bool IsExpanded
    {
        get => (bool)GetValue(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, BooleanBoxes.Box(value));
    }

    /// <inheritdoc/>
    protected override bool IsItemItsOwnContainerOverride(object item) => item is SketchpadGadgetItem;

    /// <inheritdoc/>
    protected override DependencyObject GetContainerForItemOverride() => new SketchpadGadgetItem();

    /// <inheritdoc/>
    protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
    {
        base.OnItemsChanged(e);
        // Before the first Loaded the gadgets are only collected; Loaded calls their OnLoaded.
        if (IsLoaded)
        {
            Synchronize();
        }
    }

    private void OnSketchpadLoaded(object sender, RoutedEventArgs e) => Synchronize();

    private void OnSketchpadUnloaded(object sender, RoutedEventArgs e)
    {
        // Last loaded, first unloaded.
        for (var i = _loaded.Count - 1; i >= 0; i--)
        {
            var gadget = _loaded[i];
            _loaded.RemoveAt(i);
            gadget.OnUnloaded(this);
        }
    }

    /// <summary>
    /// 使已加载的部件与当前的项一致：离开的部件先卸载，新来的部件再加载。
    /// </summary>
    private void Synchronize()
    {
        // A Reset (e.g. a new ItemsSource) carries no old items, so the loaded list is compared
        // with the current items instead of reading the change arguments.
        var current = Items.OfType<SketchpadObject>().ToList();

        for (var i = _loaded.Count - 1; i >= 0; i--)
        {
            var gadget = _loaded[i];
            if (!current.Contains(gadget, ReferenceEqualityComparer.Instance))
            {
                _loaded.RemoveAt(i);
                gadget.OnUnloaded(this);
            }
        }

        foreach (var gadget in current)
        {
            if (!_loaded.Contains(gadget, ReferenceEqualityComparer.Instance))
            {
                _loaded.Add(gadget);
                gadget.OnLoaded(this);
            }
        }
    }
}
