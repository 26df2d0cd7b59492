using System.Diagnostics.CodeAnalysis;

namespace System.Windows.Threading;

/// <summary>
/// 定义 <see cref="DispatcherObject"/> 的最小抽象。
/// </summary>
public interface IDispatcherObject
{
    /// <summary>
    /// 返回此对象关联的 <see cref="Threading.Dispatcher"/>。
    /// </summary>
    Dispatcher Dispatcher { get; }

    /// <summary>
    /// 确定从当前的调用是否是在与 <see cref="Dispatcher"/> 关联的线程上发出的。
    /// </summary>
    /// <returns>如果调用是从与 <see cref="Dispatcher"/> 关联的线程发出的，则为 true；否则，为 false。</returns>
    public bool CheckAccess() => Dispatcher.CheckAccess();

    /// <summary>
    /// 确定当前调用线程是否为调度程序线程，如果调用期间不是在线程上调用，则发生异常。
    /// </summary>
    /// <exception cref="System.InvalidOperationException">该调用没有在调度程序线程上发出。</exception>
    public void VerifyAccess() => Dispatcher.VerifyAccess();
}
