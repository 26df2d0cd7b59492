/*
 * Turns an element's command text into a one-way binding on that element's own Command.Text path.
 * When there is no service provider, when IsInTemplate reports true, or when no
 * IProvideValueTarget is available, the extension returns itself instead of a binding.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace AlriRa.Windows.Markup
{
	/// <summary>
	/// 表示将“<c>Command.Text</c>”的绑定设置为“<see cref="System.Windows.Input.ICommand"/>”的标记扩展。
	/// </summary>
	[MarkupExtensionReturnType(typeof(BindingExpression))]
	public sealed class BindingToCommandExtension : MarkupExtension
	{
		/// <summary>
		/// 初始化“<see cref="BindingToCommandExtension"/>”类的新实例。
		/// </summary>
		public BindingToCommandExtension()
		{ }

		/// <summary>
		/// 返回将用于此标记扩展的在目标上设置为此扩展属性的对象值。
		/// </summary>
		/// <param name="serviceProvider">对服务提供程序的引用，该服务提供程序为支持 <see cref="MarkupExtension"/> 的委托提供有用的服务。</param>
		/// <returns>要在扩展点设置的对象值。</returns>
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			// Returning the extension itself inside a template leaves it to be evaluated again
			// when the template is applied to an actual element.
			if (serviceProvider is null || serviceProvider.IsInTemplate())
			{
				return this;
			}

			var provideValueTarget = serviceProvider.GetService<IProvideValueTarget>();
			// The binding's Source is the target element itself, so Command.Text resolves through
			// that element's Command property. Binding.ProvideValue then yields the
			// BindingExpression that the return-type attribute declares.
			return provideValueTarget is null
				? this
				: new Binding("Command.Text")
				{
					Mode = BindingMode.OneWay,
					Source = provideValueTarget.TargetObject,
				}.ProvideValue(serviceProvider);
		}
	}
}
