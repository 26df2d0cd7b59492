using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Markup;

namespace System.Windows.Markup;

/// <summary>
/// 提供用于扩展 <see cref="IProvideValueTarget"/> 的方法。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class IProvideValueTargetExtensions
{
    #region 设计模式

    /// <summary>
    /// 确定当前对象是否在当前模板中。
    /// </summary>
    /// <returns>如果当前对象在当前模板中，则为 true，否则，为 false。</returns>
    public static bool IsInTemplate(this IServiceProvider service) => service?.GetType().FullName == "System.Windows.TemplateContent+ServiceProviderWrapper";

    /// <summary>
    /// 确定服务对象的目标是否处于设计模式。
    /// </summary>
    /// <returns>如果服务对象的目标处于设计模式，则为 true；否则，为 false。</returns>
    public static bool IsInDesignMode(this IProvideValueTarget service) => service?.TargetObject is DependencyObject dependencyObject && dependencyObject.IsInDesignMode();

    #endregion
}
