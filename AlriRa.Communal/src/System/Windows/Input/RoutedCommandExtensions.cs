using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace System.Windows.Input;

/// <summary>
/// 提供用于扩展 <see cref="RoutedCommand"/> 的方法。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class RoutedCommandExtensions
{
	#region 命令执行
	/// <summary>
	/// 使用特定的参数和目标引发与此命令关联的命令事件。
	/// </summary>
	/// <param name="command">要执行的命令。</param>
	/// <param name="parameter">与该命令关联的可选参数数据。</param>
	/// <param name="userInitiated">如果命令源将命令作为用户输入的直接结果发送到目标，则源可将此设置为 true；如果源出于应用程序逻辑或内部状态管理的理由发送命令，则源应将其设置为 false。</param>
	/// <param name="target">命令要定位的对象。如果命令不是定向命令（RoutedUICommand），则目标可以为 <see langword="null"/>。</param>
	/// <returns>如果执行成功，返回 true。如果执行不成功，返回 false。</returns>
	public static bool ExecuteImpl(this RoutedCommand command, object parameter, IInputElement target, bool userInitiated = false) => executeImplCaller(command, parameter, target, userInitiated);
	#endregion

	/// <summary>
	/// 一个快速调用器的引用，它引发与此命令关联的命令事件。
	/// </summary>
	private static readonly Func<RoutedCommand, object, IInputElement, bool, bool> executeImplCaller = typeof(RoutedCommand).GetMethod("ExecuteImpl", BindingFlags.Instance | BindingFlags.NonPublic)!.CompileCaller<Func<RoutedCommand, object, IInputElement, bool, bool>>();
}
