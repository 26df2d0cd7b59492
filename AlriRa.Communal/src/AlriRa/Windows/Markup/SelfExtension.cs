using System;
using System.Windows.Markup;

namespace AlriRa.Windows.Markup
{
	/// <summary>
	/// 表示返回自身对象的标记扩展。
	/// </summary>
	[MarkupExtensionReturnType(typeof(object))]
	public sealed class SelfExtension : MarkupExtension
	{
		/// <summary>
		/// 返回将用于此标记扩展的在目标上设置为此扩展属性的对象值。
		/// </summary>
		/// <param name="serviceProvider">对服务提供程序的引用，该服务提供程序为支持 <see cref="MarkupExtension"/> 的委托提供有用的服务。</param>
		/// <returns>要在扩展点设置的对象值。</returns>
		public override object ProvideValue(IServiceProvider serviceProvider) =>
			serviceProvider is IProvideValueTarget provideValueTarget ? provideValueTarget.TargetObject : (object)this;
	}
}
