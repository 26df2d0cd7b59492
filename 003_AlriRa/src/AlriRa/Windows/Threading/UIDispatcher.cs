using System;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace AlriRa.Windows.Threading;

/// <summary>
/// 表示线程上允许用户界面 (UI) 具有关联消息循环（类似于 WindowsFormsSynchronizationContext）的执行上下文。
/// </summary>
public static class UIDispatcher
{
    /// <summary>
    /// 使用单线程应用程序模型在独立线程上运行操作。
    /// </summary>
    /// <param name="action">一个要运行的名为 action 的操作。</param>
    /// <param name="name">线程的名称。</param>
    public static void Run(Action action, string? name = default)
    {
        // Background threads do not keep the process alive; the dispatcher loop ends when the
        // process exits.
        var thread = new Thread(new Worker(action).Start)
        {
            IsBackground = true,
            Name = name
        };
        // The apartment state must be set before Start, and WPF objects require STA.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
    }

    /// <summary>
    /// 使用单线程应用程序模型在独立线程上运行操作。
    /// </summary>
    /// <typeparam name="T">操作使用的参数类型。</typeparam>
    /// <param name="action">一个要运行的名为 action 的操作。</param>
    /// <param name="e">一个参数，将传递给操作方法。</param>
    /// <param name="name">线程的名称。</param>
    public static void Run<T>(Action<T> action, T e, string? name = default)
    {
        var thread = new Thread(new Worker<T>(action, e).Start)
        {
            IsBackground = true,
            Name = name
        };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
    }

    /// <summary>
    /// 获取 UIDispatcher 的当前实例。
    /// </summary>
    /// <param name="priority">任务的优先级。</param>
    /// <returns></returns>
    public static TaskScheduler GetScheduler(DispatcherPriority priority = DispatcherPriority.Send) => GetScheduler(Dispatcher.CurrentDispatcher, priority);

    /// <summary>
    /// 获取 UIDispatcher 的当前实例。
    /// </summary>
    /// <remarks>
    /// 此方法只能从单线程单元 (UST) 应用程序线程调用。
    /// 例如，您可以从 UIDispatcher.Run / UIDispatcher.Invoke / UIDispatcher.BeginInvoke 调用和 UIDispatcher 辅助线程属性获得的任何方法调用此方法。 
    /// 在您的应用程序的主 UI 线程上提供原始 UIDispatcher，无法使用此方法初始化。 
    /// 此方法返回 UIDispatcher 的单一实例，当在 UST 应用程序线程上调用时，该实例保证在当前线程上运行。
    /// </remarks>
    /// <param name="dispatcher">正在为其请求同步上下文的调度程序。</param>
    /// <param name="priority">任务的优先级。</param>
    /// <exception cref="InvalidOperationException">当前线程未处于单线程单元状态。</exception>
    public static TaskScheduler GetScheduler(this Dispatcher dispatcher, DispatcherPriority priority = DispatcherPriority.Send)
    {
        // Throws InvalidOperationException on a non-STA thread before the current synchronization
        // context is replaced.
        RequiresSTA();

        // This replaces the current thread's synchronization context as a side effect, which stays
        // after the call.
        SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(dispatcher, priority));
        return TaskScheduler.FromCurrentSynchronizationContext();
    }

    /// <summary>
    /// 要求使用单线程应用程序模型。
    /// </summary>
    /// <exception cref="InvalidOperationException">当前线程未处于单线程单元状态。</exception>
    private static void RequiresSTA()
    {
        if (Thread.CurrentThread.GetApartmentState() is not ApartmentState.STA)
        {
            throw new InvalidOperationException(GetString(nameof(RequiresSTA)));
        }

        // The message comes from the PresentationCore resources, matching WPF's own wording for
        // this error.
        static string GetString(string name) => new ResourceManager("FxResources.PresentationCore.SR", typeof(UIElement).Assembly).GetString(name, CultureInfo.CurrentUICulture);
    }

    /// <summary>
    /// 定义多线程应用程序模型的公用语言运行时 (CLR) 属性。
    /// </summary>
    private readonly struct Worker
    {
        private readonly Action action;

        internal Worker(Action action) => this.action = action;

        internal void Start()
        {
            action();
            // Run blocks and pumps messages after the action, so objects created in action stay
            // responsive; the thread ends only when the dispatcher shuts down.
            Dispatcher.Run();
        }
    }

    /// <summary>
    /// 定义多线程应用程序模型的公用语言运行时 (CLR) 属性。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    private readonly struct Worker<T>
    {
        private readonly Action<T> action;
        private readonly T e;

        internal Worker(Action<T> action, T e)
        {
            this.action = action;
            this.e = e;
        }

        internal void Start()
        {
            action(e);
            // Same order as Worker.Start: the action runs first, then the message loop keeps the
            // thread alive.
            Dispatcher.Run();
        }
    }
}
