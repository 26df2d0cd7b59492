using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace AlriRa.Windows.Markup
{
	/// <summary>
	/// 提供标记扩展基类的支持。
	/// </summary>
	public abstract class MarkupExtensionBase : MarkupExtension
	{
		/// <summary>
		/// 初始化“<see cref="MarkupExtensionBase"/>”类的新实例。
		/// </summary>
		protected MarkupExtensionBase()
		{ }

		/// <summary>
		/// 返回将用于此标记扩展的在目标上设置为此扩展属性的对象值。
		/// </summary>
		/// <param name="serviceProvider">对服务提供程序的引用，该服务提供程序为支持 <see cref="MarkupExtension"/> 的委托提供有用的服务。</param>
		/// <returns>要在扩展点设置的对象值。</returns>
		public override object ProvideValue(IServiceProvider serviceProvider) => this;
	}

	/// <summary>
	/// 表示返回一个值的标记扩展。
	/// </summary>
	/// <typeparam name="T">值的类型。</typeparam>
	public abstract class MarkupExtensionBase<T> : MarkupExtensionBase
	{
		/// <summary>
		/// 表示值的依赖属性。
		/// </summary>
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.RegisterAttached("Value", typeof(T), typeof(MarkupExtensionBase<T>), new PropertyMetadata(default(T)));

		/// <summary>
		/// Holds the constructor argument. TryGetValue produces a value only when this is a
		/// BindingBase.
		/// </summary>
		private readonly object parameter;

		/// <summary>
		/// 用指定的参数初始化“<see cref="MarkupExtensionBase{T}"/>”类最简子类的新实例。
		/// </summary>
		/// <param name="parameter">参数。</param>
		protected MarkupExtensionBase(object parameter) =>
			this.parameter = parameter;

		/// <summary>
		/// 尝试获取值。
		/// </summary>
		/// <param name="serviceProvider">对服务提供程序的引用，该服务提供程序为支持 <see cref="MarkupExtension"/> 的委托提供有用的服务。</param>
		/// <param name="value">要在扩展点上获取的值。</param>
		/// <returns>如果成功获取值，那就为“<see langword="true"/>”，否则为“<see langword="false"/>”。</returns>
		protected bool TryGetValue(IServiceProvider serviceProvider, out T value)
		{
			// Requires a binding, a target service and a DependencyObject target. Otherwise it
			// returns false with the default value.
			if (this.parameter is BindingBase binding && serviceProvider is IProvideValueTarget provideValueTarget && provideValueTarget.TargetObject is DependencyObject dependencyObject)
			{
				try
				{
					// The binding stays on the target only long enough to read its current result
					// through ValueProperty.
					BindingOperations.SetBinding(dependencyObject, ValueProperty, binding);
					value = (T)dependencyObject.GetValue(ValueProperty);
					return true;
				}
				finally
				{
					// Cleared in finally, so the target is left without the binding even when the
					// cast to T throws.
					BindingOperations.ClearBinding(dependencyObject, ValueProperty);
				}
			}
			value = default;
			return false;
		}
	}
}
