using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace System.Windows.Threading;

/// <summary>
/// 提供<see cref="IDispatcherObject"/>的扩展方法。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class Awaitable
{
	/// <summary>
	/// 创建一个等待器，该等待器由<see cref="Dispatcher"/>封送的回调恢复执行。
	/// </summary>
	/// <param name="dispatcherObject">一个<see cref="IDispatcherObject"/>对象。</param>
	/// <returns>一个等待器。</returns>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static TaskSchedulerAwaiter GetAwaiter(this IDispatcherObject dispatcherObject)
	{
		return new TaskSchedulerAwaiter(GetScheduler(dispatcherObject));
	}

	/// <summary>
	/// 使协同程序返回当前<see cref="Dispatcher"/>，并返回一个可等待的对象。
	/// </summary>
	/// <param name="cancellationToken">要监视取消请求的取消标记。</param>
	/// <returns>一个可等待结构，以便在某些情况下允许取消等待。</returns>
	public static CancelableTaskSchedulerAwaiter SwitchTo(this IDispatcherObject dispatcherObject, CancellationToken cancellationToken)
	{
		// As in GetAwaiter, continuations are posted to the object's dispatcher at Normal
		// priority, and the token can end the wait.
		return new CancelableTaskSchedulerAwaiter(GetScheduler(dispatcherObject), cancellationToken);
	}

	/// <summary>
	/// A scheduler that posts to the object's dispatcher at Normal priority. The calling thread's
	/// synchronization context is replaced only while the scheduler is made, then restored.
	/// </summary>
	private static TaskScheduler GetScheduler(IDispatcherObject dispatcherObject)
	{
		SynchronizationContext previous = SynchronizationContext.Current;
		SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(dispatcherObject.Dispatcher, DispatcherPriority.Normal));
		TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();
		SynchronizationContext.SetSynchronizationContext(previous);
		return scheduler;
	}
}
