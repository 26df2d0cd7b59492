/*
 * Supplies the values of an enum type to XAML and can leave out named constants. ProvideValue
 * checks the type first. When Exclude is null or empty it returns Enum.GetValues unchanged.
 * Otherwise ResolveExclude splits the names and checks them against the enum, and the values are
 * filtered by comparing each value's ToString with those names.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Markup;

namespace AlriRa.Windows.Markup
{
	/// <summary>
	/// 表示返回枚举值列表的标记扩展。
	/// </summary>
	[MarkupExtensionReturnType(typeof(IEnumerable))]
	public sealed class EnumValuesExtension : MarkupExtension
	{
		/// <summary>
		/// 获取或设置枚举类型。
		/// </summary>
		[ConstructorArgument("enumType")]
		public Type EnumType
		{ get; set; }

		/// <summary>
		/// 获取或设置枚举值排斥列表（使用“<c>|</c>”隔开）。
		/// </summary>
		public string Exclude
		{ get; set; }

		/// <summary>
		/// 初始化“<see cref="EnumValuesExtension"/>”类的新实例。
		/// </summary>
		public EnumValuesExtension()
		{ }

		/// <summary>
		/// 用指定的枚举类型初始化“<see cref="EnumValuesExtension"/>”类的新实例。
		/// </summary>
		/// <param name="enumType">枚举类型。</param>
		public EnumValuesExtension(Type enumType) =>
			this.EnumType = enumType;

		/// <summary>
		/// 返回将用于此标记扩展的在目标上设置为此扩展属性的对象值。
		/// </summary>
		/// <param name="serviceProvider">对服务提供程序的引用，该服务提供程序为支持 <see cref="MarkupExtension"/> 的委托提供有用的服务。</param>
		/// <returns>要在扩展点设置的对象值。</returns>
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			var enumType = this.EnumType;
			// A type that is not an enum is rejected before any values are read.
			if (!enumType.IsEnum)
			{
				throw new ArgumentException("指定的“" + enumType.FullName + "”不是枚举类型。");
			}
			if (string.IsNullOrEmpty(this.Exclude))
			{
				return Enum.GetValues(enumType);
			}
			var entries = ResolveExclude(enumType, this.Exclude);
			// The filtered result is a deferred sequence that runs each time it is enumerated. For
			// example, Exclude "A|C" on an enum with A, B and C yields only B.
			return Enum.GetValues(enumType).OfType<object>().Where(predicate => !entries.Contains(predicate.ToString()));
		}
		private static string[] ResolveExclude(Type enumType, string exclude)
		{
			// RemoveEmptyEntries drops empty pieces, so "A||B" gives two names, while "|" gives
			// none and raises FormatException.
			var entries = exclude.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
			if (entries.Length is 0)
			{
				throw new FormatException("指定的“" + exclude + "”格式无效，多个以“|”隔开。");
			}
			// Except uses ordinal, case-sensitive string equality and also removes repeats, so "a"
			// does not match a constant named A.
			var unnecessaryEntries = entries.Except(Enum.GetNames(enumType)).ToArray();
			if (unnecessaryEntries.Length is 0)
			{
				return entries;
			}
			var stringBuilder = new StringBuilder(unnecessaryEntries.Length);
			foreach (var entry in unnecessaryEntries)
			{
				stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}、", entry);
			}
			// Each unknown name is followed by "、", and ToString(0, Length - 1) drops the final
			// separator. For example, unknown X and Y produce "X、Y".
			throw new InvalidOperationException("指定的“" + enumType.FullName + "”枚举中不存在以下常数名称：“" + stringBuilder.ToString(0, stringBuilder.Length - 1) + "”。");
		}
	}
}
