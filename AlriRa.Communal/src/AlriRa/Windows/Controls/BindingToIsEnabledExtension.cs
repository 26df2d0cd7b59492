/*
 * Builds a one-way binding from the target element's own IsEnabled to the property being set,
 * passed through BooleanToVisibilityConverter, so an enabled element yields Visible and a disabled
 * one Collapsed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

using AlriRa.Windows.Markup;

namespace AlriRa.Windows.Controls
{
    /// <summary>
    /// 绑定 <see cref="UIElement.IsEnabled"/> 和 <see cref="bool"/> 类型的标记扩展。
    /// </summary>
    [MarkupExtensionReturnType(typeof(BindingExpression))]
    public sealed class BindingToIsEnabledExtension : MarkupExtension
    {
        /// <inheritdoc/>
        public override object? ProvideValue(IServiceProvider serviceProvider)
        {
            // With no provider, inside a template, or with no target object, the extension returns
            // itself instead of a binding.
            if (serviceProvider == null
                || serviceProvider.IsInTemplate()
                || serviceProvider.GetService<IProvideValueTarget>() is not { } target)
            {
                return this;
            }
            return new Binding
            {
                Mode = BindingMode.OneWay,
                Path = new(UIElement.IsEnabledProperty),
                Source = target.TargetObject,
                Converter = new BooleanToVisibilityConverter()
            }.ProvideValue(serviceProvider);
        }
    }
}
