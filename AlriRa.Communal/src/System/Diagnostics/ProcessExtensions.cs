using System.ComponentModel;
using System.Reflection;

namespace System.Diagnostics;

/// <summary>
/// System.Diagnostics.Process 的扩展。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class ProcessExtensions
{
    /// <summary>
    /// 一个 $(T:System.Func`2) 对象，用于在 System.Diagnostics.Process 获得特性 ParentProcess 时获得进程 ID。
    /// </summary>
    private static readonly Func<Process, int> parentProcessIDGetter = typeof(Process).GetProperty("ParentProcessId", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.CompileGetter<Process, int>();

    /// <summary>
    /// 获取进程父进程的进程 ID。
    /// </summary>
    /// <param name="process">表示父进程的进程。</param>
    /// <param name="disposeCurrent">若要释放当前进程，请设置为 <see langword="true"/>。</param>
    /// <returns>进程父进程的进程 ID，如果空父进程或找不到父进程，则为零。</returns>
    public static int GetParentID(this Process process, bool disposeCurrent = default)
    {
        try
        {
            // Reads the non-public ParentProcessId property through a compiled getter built once
            // in the static field.
            return parentProcessIDGetter.Invoke(process);
        }
        finally
        {
            // Runs whether or not the read throws, so the process is disposed even on failure when
            // disposeCurrent is true.
            process.DisposeCurrent(disposeCurrent);
        }
    }

    /// <summary>
    /// 获取进程父进程的实例。
    /// </summary>
    /// <param name="process">表示父进程的实例。</param>
    /// <param name="disposeCurrent">若要释放当前进程，请设置为 <see langword="true"/>。</param>
    /// <returns>进程父进程的实例。</returns>
    public static Process GetParent(this Process process, bool disposeCurrent = default)
    {
        try
        {
            // GetProcessById throws if the parent has already exited or the ID is 0.
            return Process.GetProcessById(parentProcessIDGetter.Invoke(process));
        }
        finally
        {
            process.DisposeCurrent(disposeCurrent);
        }
    }

    /// <summary>
    /// Errors while disposing are swallowed so they cannot hide the result or exception of the
    /// caller.
    /// </summary>
    private static void DisposeCurrent(this Process process, bool disposeCurrent)
    {
        try
        {
            if (disposeCurrent && process is not null)
            {
                process?.Dispose();
            }
        }
        catch (Exception) { }
    }
}
