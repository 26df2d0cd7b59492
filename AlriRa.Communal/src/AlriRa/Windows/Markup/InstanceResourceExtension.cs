using System;
using System.Windows.Markup;

namespace AlriRa.Windows.Markup
{
	/// <summary>
	/// 表示返回新创建实例的实例资源的标记扩展。
	/// </summary>
	[MarkupExtensionReturnType(typeof(object))]
	public sealed class InstanceResourceExtension : MarkupExtension
	{
		/// <summary>
		/// 获取类型。
		/// </summary>
		public Type Type
		{ get; }

		/// <summary>
		/// 用指定的类型初始化“<see cref="InstanceResourceExtension"/>”类的新实例。
		/// </summary>
		/// <param name="type">类型。</param>
		public InstanceResourceExtension(Type type) =>
			this.Type = type;

		/// <summary>
		/// 返回将用于此标记扩展的在目标上设置为此扩展属性的对象值。
		/// </summary>
		/// <param name="serviceProvider">对服务提供程序的引用，该服务提供程序为支持 <see cref="MarkupExtension"/> 的委托提供有用的服务。</param>
		/// <returns>要在扩展点设置的对象值。</returns>
		public override object ProvideValue(IServiceProvider serviceProvider) =>
			Activator.CreateInstance(this.Type);
	}
}
