using System.ComponentModel;
using System.Reflection;

namespace System.Windows;

/// <summary>
///     表示 <see cref="DependencyProperty" /> 的各种操作帮助类。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class DependencyPropertyExtensions
{
    #region 私有只读字段

    /// <summary>
    /// Accesses the private read-only key of the property, which makes AddOwner throw for read-only
    /// properties.
    /// </summary>
    private static readonly Func<DependencyProperty, DependencyPropertyKey?> readOnlyKeyGetter;

    private static readonly Action<DependencyProperty, DependencyPropertyKey?> readOnlyKeySetter;

    #endregion

    #region 构造函数

    /// <summary>
    ///     静态构造。
    /// </summary>
    static DependencyPropertyExtensions()
    {
        // A name-based private field lookup; if it fails, the null-forgiving dereference throws
        // during static construction.
        var field = typeof(DependencyProperty).GetField("_readOnlyKey", BindingFlags.NonPublic | BindingFlags.Instance)!;

        readOnlyKeyGetter = field.CompileGetter<DependencyProperty, DependencyPropertyKey?>();

        readOnlyKeySetter = field.CompileSetter<DependencyProperty, DependencyPropertyKey?>();
    }

    #endregion

    /// <summary>
    ///     通过向已注册的依赖属性提供特定类型的其他属性元数据来创建其他类型的已注册依赖属性。
    /// </summary>
    /// <param name="dp">
    ///     要创建的 <see cref="DependencyProperty" /> 实例。
    /// </param>
    /// <param name="ownerType">
    ///     希望注册它自己的类型，因为它将能够维护依赖属性的值。
    /// </param>
    /// <returns>
    ///     依赖属性的一个标识符。在引用属性系统中的依赖属性时，提供这个标识符。
    /// </returns>
    public static DependencyProperty AddOwnerR(this DependencyProperty dp, Type ownerType)
    {
        return AddOwnerR(dp, ownerType, null);
    }

    /// <summary>
    ///     通过向已注册的依赖属性提供特定类型的其他属性元数据来创建其他类型的已注册依赖属性。
    /// </summary>
    /// <param name="dp">
    ///     要创建的 <see cref="DependencyProperty" /> 实例。
    /// </param>
    /// <param name="ownerType">
    ///     希望注册它自己的类型，因为它将能够维护依赖属性的值。
    /// </param>
    /// <param name="typeMetadata">
    ///     所有者类型的依赖属性的属性元数据。
    /// </param>
    /// <returns>
    ///     依赖属性的一个标识符。在引用属性系统中的依赖属性时，提供这个标识符。
    /// </returns>
    public static DependencyProperty AddOwnerR(this DependencyProperty dp, Type ownerType, PropertyMetadata? typeMetadata)
    {
        // The key is cleared only around AddOwner and put back at once. The sequence is not
        // thread-safe and does not restore the key if AddOwner throws.
        var key = readOnlyKeyGetter(dp);
        readOnlyKeySetter(dp, null);
        // The same identifier is returned; AddOwner registers ownerType on the existing property
        // rather than creating a new one.
        dp.AddOwner(ownerType, typeMetadata);
        readOnlyKeySetter(dp, key);
        return dp;
    }

    /// <summary>
    ///     通过指定的帮助器项默认值，替换当前 <see cref="DependencyProperty" /> 对于特定 <see cref="DependencyObject" />
    ///     类型的
    ///     <see cref="PropertyMetadata" />。
    /// </summary>
    /// <typeparam name="T">
    ///     存储用于依赖属性的值的类型。
    /// </typeparam>
    /// <param name="dp">
    ///     一个 <see cref="DependencyProperty" /> 实例。
    /// </param>
    /// <param name="value">
    ///     作为重写的依赖属性行为的一部分，替换基本值的新值。
    /// </param>
    public static void OverrideMetadata<T>(this DependencyProperty dp, object? value)
    {
        // The coerce callback always returns value, so the property is pinned to it for type T
        // whatever is set.
        var instance = new HoldMetadata(value);
        dp.OverrideMetadata(typeof(T), new PropertyMetadata(value, null, instance.OnCoerceValue));
    }

    /// <summary>
    ///     通过指定的帮助器项默认值，替换当前 <see cref="DependencyProperty" /> 对于特定 <see cref="DependencyObject" />
    ///     类型的
    ///     <see cref="PropertyMetadata" />。
    /// </summary>
    /// <typeparam name="T">
    ///     存储用于依赖属性的值的类型。
    /// </typeparam>
    /// <param name="dp">
    ///     一个 <see cref="DependencyProperty" /> 实例。
    /// </param>
    /// <param name="value">
    ///     作为重写的依赖属性行为的一部分，替换基本值的新值。
    /// </param>
    public static void OverrideUIMetadata<T>(this DependencyProperty dp, object? value)
    {
        // The same pinning as OverrideMetadata, but with UIPropertyMetadata for properties
        // registered with UI metadata.
        var instance = new HoldMetadata(value);
        dp.OverrideMetadata(typeof(T), new UIPropertyMetadata(value, null, instance.OnCoerceValue));
    }

    /// <summary>
    ///     以 <typeparamref name="T" /> 的类型作为默认值，重写特定 <see cref="DependencyObject" /> 类型对应的当前 <see cref="DependencyProperty" />
    ///     的 <see cref="PropertyMetadata" />。
    /// </summary>
    /// <typeparam name="T">
    ///     存储依赖属性所使用的值的类型。
    /// </typeparam>
    /// <param name="dp">
    ///     一个 <see cref="DependencyProperty" /> 实例。
    /// </param>
    public static void OverrideFrameworkMetadata<T>(this DependencyProperty dp)
    {
        // The default value here is the Type object typeof(T) itself, not an instance of T.
        dp.OverrideMetadata(typeof(T), new FrameworkPropertyMetadata(typeof(T)));
    }

    /// <summary>
    ///     通过指定的帮助器项默认值，替换当前 <see cref="DependencyProperty" /> 对于特定 <see cref="DependencyObject" />
    ///     类型的
    ///     <see cref="FrameworkPropertyMetadata"/>。
    /// </summary>
    /// <typeparam name="T">
    ///     存储用于依赖属性的值的类型。
    /// </typeparam>
    /// <param name="dp">
    ///     一个 <see cref="DependencyProperty" /> 实例。
    /// </param>
    /// <param name="value">
    ///     作为重写的依赖属性行为的一部分，替换基本值的新值。
    /// </param>
    public static void OverrideFrameworkMetadata<T>(this DependencyProperty dp, object? value)
    {
        // OverrideMetadata must use the same metadata kind the property was registered with, or
        // WPF rejects it.
        var instance = new HoldMetadata(value);
        dp.OverrideMetadata(typeof(T), new FrameworkPropertyMetadata(value, null, instance.OnCoerceValue));
    }

    #region Nested type: HoldMetadata

    /// <summary>
    /// Captures the pinned value so the coerce callback needs no static state.
    /// </summary>
    private sealed class HoldMetadata
    {
        private readonly object? holdValue;

        internal HoldMetadata(object? holdValue)
        {
            this.holdValue = holdValue;
        }

        internal object? OnCoerceValue(DependencyObject d, object? baseValue)
        {
            // Ignores baseValue, so any value that is set, styled or inherited coerces back to
            // holdValue.
            return holdValue;
        }
    }

    #endregion
}
