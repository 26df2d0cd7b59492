namespace System.Windows.Extensions;

/// <summary>
///     表示 <see cref="Application" /> 的各种操作帮助类。
/// </summary>
[ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
public static class ApplicationExtensions
{
    #region 共享方法

    /// <summary>
    ///     获取在 <see cref="Application" /> 的属性集合中查找到的特定类型的键值。
    /// </summary>
    /// <typeparam name="T">
    ///     属性值的类型。
    /// </typeparam>
    /// <param name="application">
    ///     源 <see cref="Application" />。
    /// </param>
    /// <param name="key">
    ///     要查找的属性的键。
    /// </param>
    /// <param name="defaultValue">
    ///     查找失败时返回的默认值。
    /// </param>
    /// <returns>
    ///     返回在 <see cref="Application" /> 的属性集合中查找到的确切的 <typeparamref name="T" /> 类型的键值；或者
    ///     <paramref name="defaultValue" />。
    /// </returns>
    public static T? Get<T>(this Application application, object key, T? defaultValue = default(T))
    {
        // A missing key gives null from the indexer, so it falls through to defaultValue.
        var obj = application.Properties[key];
        // Because the test is a type pattern, a stored null or a value of another type also
        // returns defaultValue, never the stored value.
        if (obj is T value) return value;
        return defaultValue;
    }

    /// <summary>
    ///     设置 <see cref="Application" /> 中特定的属性。
    /// </summary>
    /// <typeparam name="T">
    ///     属性值的类型。
    /// </typeparam>
    /// <param name="application">
    ///     源 <see cref="Application" />。
    /// </param>
    /// <param name="key">
    ///     要查找的属性的键。
    /// </param>
    /// <param name="value">
    ///     属性的值。
    /// </param>
    public static void Set<T>(this Application application, object key, T value)
    {
        // Overwrites any existing entry. The value is boxed as object, so Get must be called with
        // a compatible T to read it back.
        application.Properties[key] = value;
    }

    /// <summary>
    ///     移除 <see cref="Application" /> 的属性集合中特定的属性。
    /// </summary>
    /// <param name="application">
    ///     源 <see cref="Application" />。
    /// </param>
    /// <param name="key">
    ///     要查找的属性的键。
    /// </param>
    public static void Remove(this Application application, object key)
    {
        // Removing a key that is not present is a no-op.
        application.Properties.Remove(key);
    }

    #endregion
}
