using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace System.Windows;

/// <summary>
/// 提供用于扩展 <see cref="Freezable"/> 的方法。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class FreezableExtensions
{
    /// <summary>
    /// 冰冻当前对象。
    /// </summary>
    /// <typeparam name="T"><paramref name="freezable"/> 的具体类型。</typeparam>
    /// <param name="freezable">要冰冻的对象。</param>
    /// <returns>冰冻后的 <see cref="Freezable"/> 对象。</returns>
    /// <exception cref="ArgumentNullException"><paramref name="freezable"/> 为 <see langword="null"/>。</exception>
    public static T Frozen<T>(this T freezable) where T : Freezable
    {
        if (freezable is null)
        {
            throw new ArgumentNullException(nameof(freezable));
        }

        // Freeze throws when CanFreeze is false, so such objects are returned unfrozen and still
        // mutable.
        if (freezable.CanFreeze)
        {
            freezable.Freeze();
        }
        // The same instance is returned, not a copy, so callers holding it see it frozen too.
        return freezable;
    }

    /// <summary>
    /// 获取对象的冰冻副本。
    /// </summary>
    /// <typeparam name="T"><paramref name="freezable"/> 的具体类型。</typeparam>
    /// <param name="freezable">要克隆的对象。</param>
    /// <returns>对象的冰冻副本。</returns>
    /// <exception cref="ArgumentNullException"><paramref name="freezable"/> 为 <see langword="null"/>。</exception>
    [return: NotNullIfNotNull("freezable")]
    public static T? AsFrozen<T>(this T freezable) where T : Freezable 
        => freezable is null ? throw new ArgumentNullException(nameof(freezable)) : (T)freezable.GetAsFrozen();
}
