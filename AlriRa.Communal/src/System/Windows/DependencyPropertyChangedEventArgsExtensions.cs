/*
 * Exposes the non-public NewValueSource and OldValueSource of DependencyPropertyChangedEventArgs,
 * which tell a change handler which precedence level supplied each value, for example Local or
 * Inherited. Both getters are compiled once in the static constructor and the public methods only
 * invoke them. Any failure while they are built surfaces as a TypeInitializationException on first
 * use.
 */
using System.ComponentModel;
using System.Reflection;

namespace System.Windows;

/// <summary>
///     表示 <see cref="DependencyProperty" /> 更改事件的各种操作帮助类。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class DependencyPropertyChangedEventArgsExtensions
{
    #region 私有只读字段

    private static readonly Func<DependencyPropertyChangedEventArgs, BaseValueSource> newValueSourceGetter;

    private static readonly Func<DependencyPropertyChangedEventArgs, BaseValueSource> oldValueSourceGetter;

    #endregion

    #region 构造函数

    /// <summary>
    ///     静态构造。
    /// </summary>
    static DependencyPropertyChangedEventArgsExtensions()
    {
        var type = typeof(DependencyPropertyChangedEventArgs);

        // Both properties are looked up as non-public instance properties. The two getters are
        // built the same way and differ only in the property name.
        newValueSourceGetter = type.GetProperty("NewValueSource", BindingFlags.NonPublic | BindingFlags.Instance)!.CompileGetter<DependencyPropertyChangedEventArgs, BaseValueSource>(true);

        oldValueSourceGetter = type.GetProperty("OldValueSource", BindingFlags.NonPublic | BindingFlags.Instance)!.CompileGetter<DependencyPropertyChangedEventArgs, BaseValueSource>(true);
    }

    #endregion

    #region 共享方法

    /// <summary>
    ///     基于本地值的计算优先级从属性系统获取属性的新值。
    /// </summary>
    /// <param name="e">
    ///     源实例对象。
    /// </param>
    /// <returns>
    ///     从属性系统获取属性的新值，基于一个值的计算优先级。
    /// </returns>
    public static BaseValueSource GetNewValueSource(this DependencyPropertyChangedEventArgs e)
    {
        return newValueSourceGetter(e);
    }

    /// <summary>
    ///     基于本地值的计算优先级从属性系统获取属性的原始值。
    /// </summary>
    /// <param name="e">
    ///     源实例对象。
    /// </param>
    /// <returns>
    ///     从属性系统获取属性的原始值。
    /// </returns>
    public static BaseValueSource GetOldValueSource(this DependencyPropertyChangedEventArgs e)
    {
        return oldValueSourceGetter(e);
    }

    #endregion
}
