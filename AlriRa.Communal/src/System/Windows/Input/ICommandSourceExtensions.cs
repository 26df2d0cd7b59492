/*
 * Executes and queries the command attached to an ICommandSource through two non-public WPF helper
 * methods. They are found once by reflection in the static constructor and compiled into delegates
 * kept in static fields. Each public method only forwards its argument to one of these delegates.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace System.Windows.Input;

/// <summary>
/// 提供用于扩展 <see cref="ICommandSource"/> 的方法。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class ICommandSourceExtensions
{
	#region 静态构造函数
	/// <summary>
	/// 初始化 <see cref="ICommandSourceExtensions"/> 类型。
	/// </summary>
	static ICommandSourceExtensions()
	{
		// The helper type is looked up in the assembly that defines Application. If the type or a
		// method is missing, the failure shows up when this class is first initialised, not at
		// each call.
		Type coreType = typeof(Application).Assembly.GetType("MS.Internal.Commands.CommandHelpers")!;
		// The delegate shape passed to CompileCaller must match the target: one ICommandSource
		// parameter, returning void here and bool below.
		executeCommandSourceCaller = coreType.GetMethod("ExecuteCommandSource", BindingFlags.Static | BindingFlags.NonPublic)!.CompileCaller<Action<ICommandSource>>();
		canExecuteCommandSourceCaller = coreType.GetMethod("CanExecuteCommandSource", BindingFlags.Static | BindingFlags.NonPublic)!.CompileCaller<Func<ICommandSource, bool>>();
	}
	#endregion

	#region 字段
	/// <summary>
	/// 一个快速调用器的引用，它将引发与此命令源关联的 System.Windows.Input.ICommand。
	/// </summary>
	private static readonly Action<ICommandSource> executeCommandSourceCaller;
	/// <summary>
	/// 一个快速调用器的引用，它检测指定命令源的状态。
	/// </summary>
	private static readonly Func<ICommandSource, bool> canExecuteCommandSourceCaller;
	#endregion

	#region 方法
	/// <summary>
	/// 引发与此命令源关联的 System.Windows.Input.ICommand。
	/// </summary>
	public static void ExecuteCommandSource(this ICommandSource commandSource) => executeCommandSourceCaller(commandSource);

	/// <summary>
	/// 获取一个值，该值指示当前命令源的状态。
	/// </summary>
	/// <returns>如果可执行，则为 true，否则，为 false。</returns>
	public static bool CanExecuteCommandSource(this ICommandSource commandSource) => canExecuteCommandSourceCaller(commandSource);
	#endregion
}
