using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace System.Windows.Threading;

/// <summary>
/// 提供用于扩展 <see cref="Dispatcher"/> 的方法。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class DispatcherExtensions
{
	/// <summary>
	/// 将指定的委托异步加入派发器队列并传入指定参数。
	/// </summary>
	/// <typeparam name="T">委托的参数类型。</typeparam>
	/// <param name="dispatcher">请求异步操作的派发器。</param>
	/// <param name="action">异步操作调用的委托。</param>
	/// <param name="args">相应操作过程中传递给目标的参数。</param>
	/// <returns>同步操作的对象。</returns>
	public static DispatcherOperation BeginInvoke<T>(this Dispatcher dispatcher, Action<T> action, T args) => dispatcher.BeginInvoke(action, args);

	/// <summary>
	/// 指定调度顺序来异步地执行指定的委托。
	/// </summary>
	/// <typeparam name="T">委托的参数类型。</typeparam>
	/// <param name="dispatcher">请求异步操作的派发器。</param>
	/// <param name="action">异步操作调用的委托。</param>
	/// <param name="priority">获取或设置执行的优先级。</param>
	/// <param name="args">相应操作过程中传递给目标的参数。</param>
	/// <returns>同步操作的对象。</returns>
	public static DispatcherOperation BeginInvoke<T>(this Dispatcher dispatcher, Action<T> action, DispatcherPriority priority, T args) => dispatcher.BeginInvoke(action, priority, args);

	/// <summary>
	/// 同步地执行指定的委托。
	/// </summary>
	/// <typeparam name="T">委托的参数类型。</typeparam>
	/// <param name="dispatcher">请求同步操作的派发器。</param>
	/// <param name="action">同步操作调用的委托。</param>
	/// <param name="args">相应操作过程中传递给目标的参数。</param>
	public static void Invoke<T>(this Dispatcher dispatcher, Action<T> action, T args) => dispatcher.Invoke(action, args);

	/// <summary>
	/// 指定调度顺序来同步地执行指定的委托。
	/// </summary>
	/// <typeparam name="T">委托的参数类型。</typeparam>
	/// <param name="dispatcher">请求同步操作的派发器。</param>
	/// <param name="action">同步操作调用的委托。</param>
	/// <param name="priority">获取或设置执行的优先级。</param>
	/// <param name="args">相应操作过程中传递给目标的参数。</param>
	public static void Invoke<T>(this Dispatcher dispatcher, Action<T> action, DispatcherPriority priority, T args) => dispatcher.Invoke(action, priority, args);
}
