/*
 * Blocks until a task finishes and rethrows its first exception directly, instead of wrapping it
 * in AggregateException as Wait and Result do.
 */
using System.ComponentModel;

namespace System.Threading.Tasks
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class TaskExtensions
    {
        /// <summary>
        /// A null task throws before any wait.
        /// </summary>
        public static void GetResult(this Task task, bool continueOnCapturedContext = false)
        {
            (task ?? throw new ArgumentNullException(nameof(task))).
                ConfigureAwait(continueOnCapturedContext).
                GetAwaiter().
                GetResult();
        }

        public static TResult GetResult<TResult>(this Task<TResult> task, bool continueOnCapturedContext = false)
        {
            return (task ?? throw new ArgumentNullException(nameof(task))).
                ConfigureAwait(continueOnCapturedContext).
                GetAwaiter().
                GetResult();
        }
    }
}
