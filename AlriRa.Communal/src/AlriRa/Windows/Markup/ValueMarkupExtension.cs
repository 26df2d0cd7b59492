using System;
using System.Windows.Markup;

namespace AlriRa.Windows.Markup
{
	/// <summary>
	/// 表示设置构造函数值类型的标记扩展。
	/// </summary>
	/// <typeparam name="T">要设置的值的类型。</typeparam>
	public abstract class ValueMarkupExtension<T> : MarkupExtension
	{
		/// <summary>
		/// 获取要设置的值。
		/// </summary>
		public T Value { get; }

		/// <summary>
		/// 用指定的要设置的值初始化“<see cref="ValueMarkupExtension{T}"/>”类的新实例。
		/// </summary>
		/// <param name="value">要设置的值。</param>
		protected ValueMarkupExtension(T value) =>
			this.Value = value;

		/// <summary>
		/// 返回将用于此标记扩展的在目标上设置为此扩展属性的对象值。
		/// </summary>
		/// <param name="serviceProvider">对服务提供程序的引用，该服务提供程序为支持 <see cref="MarkupExtension"/> 的委托提供有用的服务。</param>
		/// <returns>要在扩展点设置的对象值。</returns>
		public override object ProvideValue(IServiceProvider serviceProvider) => this.Value;

	}

	/// <summary>
	/// 表示设置构造函数整数类型的标记扩展。
	/// </summary>
	public sealed class Int32Extension : ValueMarkupExtension<int>
	{
		/// <summary>
		/// 用指定的要设置的值初始化“<see cref="Int32Extension"/>”类的新实例。
		/// </summary>
		/// <param name="value">要设置的值。</param>
		public Int32Extension(int value) : base(value) { }
	}

	/// <summary>
	/// 表示设置构造函数双精确度浮点数类型的标记扩展。
	/// </summary>
	public sealed class DoubleExtension : ValueMarkupExtension<double>
	{
		/// <summary>
		/// 用指定的要设置的值初始化“<see cref="DoubleExtension"/>”类的新实例。
		/// </summary>
		/// <param name="value">要设置的值。</param>
		public DoubleExtension(double value) : base(value) { }
	}

	/// <summary>
	/// 表示设置构造函数布尔类型的标记扩展。
	/// </summary>
	public sealed class BooleanExtension : ValueMarkupExtension<bool>
	{
		/// <summary>
		/// 用指定的要设置的值初始化“<see cref="BooleanExtension"/>”类的新实例。
		/// </summary>
		/// <param name="value">要设置的值。</param>
		public BooleanExtension(bool value) : base(value) { }
	}
}
