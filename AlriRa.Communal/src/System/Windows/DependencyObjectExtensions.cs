/*
 * Extension helpers for WPF dependency objects: visual, logical and templated tree searches,
 * default value lookup from metadata, holding a value through an animation, and two entry points
 * into non-public WPF members. The static constructor builds the two internal callers once, by
 * reflection and an expression tree, and RaiseEventImpl and CoerceInheritableValue only invoke
 * those cached delegates. Any exception thrown while they are built surfaces as a
 * TypeInitializationException on first use of any member of this class, including the tree helpers
 * that need no reflection.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

using AlriRa.Windows.Media.Animation;

namespace System.Windows;

/// <summary>
///     表示 <see cref="DependencyObject" /> 的各种操作帮助类。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class DependencyObjectExtensions
{
    #region 私有委托

    /// <summary>
    ///     调用 <see cref="UIElement" /> 内部 <c>RaiseEventImpl</c> 方法的委托。
    /// </summary>
    private static readonly Action<DependencyObject, RoutedEventArgs> raiseEventImplCaller;

    /// <summary>
    /// Compiled lambda that resolves the current value entry for dp on the target, marks that entry
    /// as inherited, and passes it to WPF's internal tree walk for inheritable property changes.
    /// Exactly one of the first two arguments is expected to be non-null, which
    /// CoerceInheritableValue ensures.
    /// </summary>
    private static readonly Action<FrameworkElement?,        // fe
                                   FrameworkContentElement?, // fce
                                   DependencyProperty,       // dp
                                   bool>                     // skipStartNode
                  invalidateOnInheritablePropertyChangeCaller;

    #endregion

    #region 构造函数

    /// <summary>
    ///     静态构造。
    /// </summary>
    static DependencyObjectExtensions()
    {
        // Looks up UIElement's non-public static RaiseEventImpl and turns it into a delegate that
        // takes the source object and the event args. Each call to RaiseEventImpl below reuses
        // this delegate instead of looking the method up again.
        raiseEventImplCaller = typeof(UIElement).GetMethod("RaiseEventImpl", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                                                !.CompileCaller<Action<DependencyObject, RoutedEventArgs>>();

        // 引用 System.Windows.TreeWalkHelper.InvalidateOnInheritablePropertyChange(FrameworkElement fe, FrameworkContentElement fce, DependencyProperty dp, bool skipStartNode)
        var feType              = typeof(FrameworkElement);
        var fceType             = typeof(FrameworkContentElement);
        var dpoType             = typeof(DependencyObject);
        var dpType              = typeof(DependencyProperty);
        // GetValueEntry's return type is the internal value-entry type used for the block
        // variable. Its fourth parameter type is where the FullyResolved field is read from
        // further down.
        var getEffectiveValueFn = dpoType.GetMethod("GetValueEntry", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        // LookupEntry takes the property's GlobalIndex, and its result is passed straight into
        // GetValueEntry as the first argument.
        var lookupEntryFn       = dpoType.GetMethod("LookupEntry",   BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        var effectiveValueEntry = getEffectiveValueFn!.ReturnType;

        #region Expression Tree

        // Despite its name, d is a block variable created with Variable, not a lambda parameter.
        // It is declared in the Block's variable list and assigned from fe or fce, so the lambda's
        // signature stays (fe, fce, dp, skipStartNode).
        var dParameter = System.Linq.Expressions.Expression.Variable(dpoType, "d");
        var dpParameter = System.Linq.Expressions.Expression.Parameter(dpType, "dp");
        var feParameter = System.Linq.Expressions.Expression.Parameter(feType, "fe");
        var fceParameter = System.Linq.Expressions.Expression.Parameter(fceType, "fce");
        var skipStartNode = System.Linq.Expressions.Expression.Parameter(typeof(bool), "skipStartNode");
        var effectiveValueEntryVariable = System.Linq.Expressions.Expression.Variable(effectiveValueEntry, "effectiveValueEntry");
        // The entry's non-public BaseValueSourceInternal property is the assignment target.
        // Through its property type, it is also where the Inherited enum field comes from.
        var baseValueSourceInternalProperty = effectiveValueEntry.GetProperty("BaseValueSourceInternal", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        // TreeWalkHelper is internal to the assembly that defines FrameworkElement, so it is found
        // through that assembly rather than with typeof.
        var handler = feType.Assembly.GetType("System.Windows.TreeWalkHelper").GetMethod("InvalidateOnInheritablePropertyChange", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly)!;
        // Takes the first non-public instance constructor of the handler's third parameter type.
        // The lambda calls it with four arguments (d, dp, entry, entry), so that constructor must
        // accept those types in that order, or Expression.New throws while the class initializes.
        var context = handler.GetParameters()[2].ParameterType
                             .GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)[0];

        // (fe, fce, dp, skipStartNode) => {
        //     d = fe ?? fce as DependencyObject;
        //     var effectiveValueEntry = d.GetValueEntry(d.LookupEntry(dp.GlobalIndex), dp, null, FullyResolved);
        //     effectiveValueEntry.BaseValueSourceInternal = BaseValueSource.Inherited;
        //
        //     System.Windows.TreeWalkHelper.InvalidateOnInheritablePropertyChange(fe, fce, new context(d, dp, effectiveValueEntry, effectiveValueEntry), skipStartNode);
        // }
        invalidateOnInheritablePropertyChangeCaller = System.Linq.Expressions.Expression.Lambda<Action<FrameworkElement?, FrameworkContentElement?, DependencyProperty, bool>>(
                                                                    System.Linq.Expressions.Expression.Block(new[] { dParameter, effectiveValueEntryVariable }, // [d, effectiveValueEntry]
                                                                                     // d = fe ?? fce as DependencyObject;
                                                                                     System.Linq.Expressions.Expression.Assign(dParameter, System.Linq.Expressions.Expression.Coalesce(feParameter, System.Linq.Expressions.Expression.TypeAs(fceParameter, dpoType))),
                                                                                     // var effectiveValueEntry = d.GetValueEntry(d.LookupEntry(dp.GlobalIndex), dp, null, FullyResolved);
                                                                                     System.Linq.Expressions.Expression.Assign(effectiveValueEntryVariable,
                                                                                                       System.Linq.Expressions.Expression.Call(dParameter,
                                                                                                                       getEffectiveValueFn!,
                                                                                                                       System.Linq.Expressions.Expression.Call(dParameter,
                                                                                                                                       lookupEntryFn!,
                                                                                                                                       System.Linq.Expressions.Expression.MakeMemberAccess(dpParameter,
                                                                                                                                                                   dpType.GetProperty("GlobalIndex", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)!)),
                                                                                                                       dpParameter,
                                                                                                                       System.Linq.Expressions.Expression.Constant(null, typeof(PropertyMetadata)),
                                                                                                                       System.Linq.Expressions.Expression.MakeMemberAccess(null,
                                                                                                                                                   getEffectiveValueFn.GetParameters()[3]
                                                                                                                                                                      .ParameterType.GetField("FullyResolved", BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly)!))),
                                                                                     // effectiveValueEntry.BaseValueSourceInternal = BaseValueSource.Inherited;
                                                                                     System.Linq.Expressions.Expression.Assign(System.Linq.Expressions.Expression.MakeMemberAccess(effectiveValueEntryVariable, baseValueSourceInternalProperty!),
                                                                                                       System.Linq.Expressions.Expression.MakeMemberAccess(null,
                                                                                                                                   baseValueSourceInternalProperty!.PropertyType.GetField("Inherited", BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly)!)),
                                                                                     // handler(fe, fce, new context(d, dp, effectiveValueEntry, effectiveValueEntry), skipStartNode);
                                                                                     System.Linq.Expressions.Expression.Call(null,
                                                                                                     handler,
                                                                                                     feParameter,
                                                                                                     fceParameter,
                                                                                                     System.Linq.Expressions.Expression.New(context, dParameter, dpParameter, effectiveValueEntryVariable, effectiveValueEntryVariable),
                                                                                                     skipStartNode)),
                                                                    "InvalidateOnInheritablePropertyChange",
                                                                    false,
                                                                    new[]
                                                                    {
                                                                        feParameter,
                                                                        fceParameter,
                                                                        dpParameter,
                                                                        skipStartNode
                                                                    }).Compile();

        #endregion
    }

    #endregion

    #region 共享方法 - IsInDesignMode

    /// <summary>
    ///     获取指定的值，该值指示此对象是否在设计模式下运行。
    /// </summary>
    /// <param name="element">
    ///     此 <see cref="DependencyObject" /> 被确定为是否在设计模式下运行。
    /// </param>
    /// <returns>
    ///     如果属性设置为 <c>true</c>，则包含此属性（表示 <paramref name="element" />）的属性和值可以以某
    ///     种方式反映它们是否在设计模式下运行。如果为 <c>false</c>，则指示当前正常运行。
    /// </returns>
    public static bool IsInDesignMode(this DependencyObject element)
    {
        return DesignerProperties.GetIsInDesignMode(element);
    }

    #endregion

    /// <summary>
    /// GetMetadata(d) chooses the metadata for d's concrete type, so a default set through
    /// OverrideMetadata for that type wins over the registered one. The cast throws
    /// InvalidCastException when the stored default is not a T.
    /// </summary>
    public static T? GetDefaultValue<T>(this DependencyObject d, DependencyProperty dependencyProperty)
    {
        return (T?) dependencyProperty.GetMetadata(d).DefaultValue;
    }

    /// <summary>
    /// Same metadata lookup as the generic overload, but returns the boxed default without a cast.
    /// </summary>
    public static object? GetDefaultValue(this DependencyObject d, DependencyProperty dependencyProperty)
    {
        return dependencyProperty.GetMetadata(d).DefaultValue;
    }

    /// <summary>
    ///     从闭包中查询指定的 <see cref="DependencyObject" /> 的所有子可视化对象，直到找到第一个指定类型的实例化对象为止。
    /// </summary>
    /// <typeparam name="T">
    ///     子可视化对象的类型。
    /// </typeparam>
    /// <param name="reference">
    ///     要在其中搜索子对象的源 <see cref="DependencyObject" />。
    /// </param>
    /// <returns>
    ///     返回指定类型的该子可视化对象；或者如果未找到任何如此类型的子可视化对象，则为 <c>null</c>（Visual Basic
    ///     中为 <c>Nothing</c>）。
    /// </returns>
    public static T? FindChild<T>(this DependencyObject reference) where T : DependencyObject
    {
        // Depth-first in pre-order: each child is tested before its own subtree, and a child's
        // whole subtree is searched before the next sibling. For example, if child 0 holds a
        // matching grandchild and child 1 itself matches, the grandchild is returned. The
        // reference itself is never tested.
        for (int i = 0, n = VisualTreeHelper.GetChildrenCount(reference); i < n; i++)
        {
            var child = VisualTreeHelper.GetChild(reference, i);
            if (child is T) return child as T;

            var sub = FindChild<T>(child);
            if (sub != null) return sub;
        }

        return null;
    }

    /// <summary>
    ///     从可视化对象树结构中查询指定的 <see cref="FrameworkElement" /> 的父级，直到找到第一个指定类型的实例化对象为止。
    /// </summary>
    /// <typeparam name="T">
    ///     查找的父类型。
    /// </typeparam>
    /// <param name="reference">
    ///     要在其中搜索父代的源 <see cref="FrameworkElement" />。
    /// </param>
    /// <returns>
    ///     返回指定类型的该父级；或者如果未找到任何如此类型的父级，则为 <c>null</c>（Visual Basic 中为
    ///     <c>Nothing</c>）。
    /// </returns>
    public static T? FindParent<T>(this FrameworkElement reference) where T : FrameworkElement
    {
        // Walks the logical tree starting at the parent, so reference itself is never returned
        // even when it is a T. The walk ends with null at the first logical parent that is missing
        // or is not a FrameworkElement, such as a FrameworkContentElement.
        var sub = reference.Parent as FrameworkElement;
        while (sub != null)
        {
            if (sub is T) return sub as T;
            sub = sub.Parent as FrameworkElement;
        }

        return null;
    }

    /// <summary>
    /// Walks the visual tree upward from the visual parent. The first parent is taken as any
    /// DependencyObject, but every later step keeps only UIElement parents, so the search ends with
    /// null at the first higher ancestor that is not a UIElement.
    /// </summary>
    public static T? FindVisualParent<T>(this UIElement reference) where T : UIElement
    {
        var sub = VisualTreeHelper.GetParent(reference);
        while (sub != null)
        {
            if (sub is T) return sub as T;
            sub = VisualTreeHelper.GetParent(sub) as UIElement;
        }

        return null;
    }

    /// <summary>
    ///     从可视化对象树结构中查询指定的 <see cref="FrameworkElement" /> 的父级，直到找到第一个指定类型的实例化对象为止。
    /// </summary>
    /// <typeparam name="T">
    ///     查找的父类型。
    /// </typeparam>
    /// <param name="reference">
    ///     要在其中搜索父代的源 <see cref="FrameworkElement" />。
    /// </param>
    /// <returns>
    ///     返回指定类型的该父级；或者如果未找到任何如此类型的父级，则为 <c>null</c>（Visual Basic 中为
    ///     <c>Nothing</c>）。
    /// </returns>
    public static T? FindTemplatedParent<T>(this FrameworkElement reference) where T : FrameworkElement
    {
        // Follows TemplatedParent links instead of visual or logical parents, so it climbs from an
        // element created by a template to the element that applied the template. It stops with
        // null at the first link that is missing or is not a FrameworkElement.
        var sub = reference.TemplatedParent as FrameworkElement;
        while (sub != null)
        {
            if (sub is T) return sub as T;
            sub = sub.TemplatedParent as FrameworkElement;
        }

        return null;
    }

    /// <summary>
    /// Picks a parent in this order. For a FrameworkElement, its logical parent. For any
    /// ContentElement, its content parent and then the FrameworkContentElement logical parent,
    /// never the visual parent. For everything else, including a FrameworkElement whose Parent is
    /// null, the visual parent.
    /// </summary>
    public static DependencyObject? GetParentObject(this DependencyObject reference)
    {
        if (reference is FrameworkElement element)
        {
            var parent = element.Parent;
            if (parent != null) return parent;
        }

        if (reference is ContentElement)
        {
            var parent = ContentOperations.GetParent(reference as ContentElement);
            if (parent != null) return parent;
            if (reference is FrameworkContentElement contentElement) return contentElement.Parent;

            // A ContentElement is not a Visual, so the visual-tree fallback below is never used
            // for it.
            return null;
        }

        return VisualTreeHelper.GetParent(reference);
    }

    /// <summary>
    /// Lazy iterator: nothing runs, not even GetChildrenCount, until enumeration starts. It yields
    /// matching descendants depth-first in pre-order and still descends below non-matching
    /// children. Each nested level adds one iterator, so an item n levels deep passes through n
    /// iterators on its way out.
    /// </summary>
    public static IEnumerable<T?> GetVisualDescendants<T>(this DependencyObject? reference) where T : DependencyObject?
    {
        var count = VisualTreeHelper.GetChildrenCount(reference);
        for (int i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(reference, i);
            if (child is T) yield return child as T;
            foreach (var grandChild in child.GetVisualDescendants<T>()) yield return grandChild;
        }
    }

    /// <summary>
    ///     用给定值设置指定的依赖属性值，并使该值转义属性系统中的优先级。
    /// </summary>
    /// <param name="d">
    ///     要设置属性的对象。
    /// </param>
    /// <param name="dp">要设置的依赖属性的标识符。请注意，实际上此参数类型为 <see cref="DependencyProperty" />。
    /// </param>
    /// <param name="value">
    ///     要设置的值。
    /// </param>
    public static void SetHoldValue(this DependencyObject d, DependencyProperty dp, object? value)
    {
        // Animated values outrank local values in WPF's value precedence, so while the animation
        // holds its value, it shows even after later SetValue calls on d. A new storyboard is
        // created on each call.
        var storyboard = new Storyboard();

        var animation = new ObjectAnimation(value);
        Storyboard.SetTarget(animation, d);
        // new(dp) builds the PropertyPath that SetTargetProperty expects. SetTarget binds the
        // animation to the object itself rather than to a name, so d needs no name in a namescope.
        Storyboard.SetTargetProperty(animation, new(dp));
        storyboard.Children.Add(animation);

        storyboard.Begin();
    }

    /// <summary>
    ///     引发路由事件。
    /// </summary>
    /// <param name="d">
    ///     事件发送的源对象。
    /// </param>
    /// <param name="e">
    ///     路由事件参数。
    /// </param>
    public static void RaiseEventImpl(this DependencyObject d, RoutedEventArgs e)
    {
        // Passes d and e unchanged to the cached delegate for UIElement's non-public static
        // RaiseEventImpl. Unlike UIElement.RaiseEvent, this extension can be called on any
        // DependencyObject.
        raiseEventImplCaller(d, e);
    }

    /// <summary>
    ///     强制进行的最初继承的属性。
    /// </summary>
    /// <param name="d">
    ///     强制依赖属性的依赖对象。
    /// </param>
    /// <param name="dp">
    ///     要强制转换的依赖属性。
    /// </param>
    public static void CoerceInheritableValue(this DependencyObject d, DependencyProperty dp)
    {
        // Calls the compiled caller with exactly one of fe and fce set, to match the lambda's fe
        // ?? fce, and always passes true for skipStartNode. Any other object, such as a plain
        // DependencyObject or a UIElement that is not a FrameworkElement, throws
        // InvalidOperationException before the tree is touched.
        switch (d)
        {
            case FrameworkElement fe:
                invalidateOnInheritablePropertyChangeCaller(fe, null, dp, true);
                break;
            case FrameworkContentElement fce:
                invalidateOnInheritablePropertyChangeCaller(null, fce, dp, true);
                break;

            default:
                throw new InvalidOperationException();
        }
    }
}
