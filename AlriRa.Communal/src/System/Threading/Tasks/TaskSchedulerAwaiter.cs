using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace System.Threading.Tasks
{
    /// <summary>
    /// Resumes the awaiting code on the given scheduler.
    /// </summary>
    public readonly struct TaskSchedulerAwaiter : ICriticalNotifyCompletion
    {
        private readonly TaskScheduler scheduler;

        public TaskSchedulerAwaiter(TaskScheduler scheduler)
        {
            this.scheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
        }

        /// <summary>
        /// Always false, so the continuation always moves to the scheduler.
        /// </summary>
        public bool IsCompleted => false;

        public void OnCompleted(Action continuation)
        {
            Task.Factory.StartNew(continuation, CancellationToken.None, TaskCreationOptions.DenyChildAttach, scheduler);
        }

        public void UnsafeOnCompleted(Action continuation)
        {
            OnCompleted(continuation);
        }

        public void GetResult()
        {
        }
    }

    /// <summary>
    /// Resumes the awaiting code on the given scheduler; the wait ends with
    /// OperationCanceledException once the token is cancelled.
    /// </summary>
    public readonly struct CancelableTaskSchedulerAwaiter : ICriticalNotifyCompletion
    {
        private readonly TaskSchedulerAwaiter awaiter;
        private readonly CancellationToken cancellationToken;

        public CancelableTaskSchedulerAwaiter(TaskScheduler scheduler, CancellationToken cancellationToken)
        {
            awaiter = new TaskSchedulerAwaiter(scheduler);
            this.cancellationToken = cancellationToken;
        }

        public CancelableTaskSchedulerAwaiter GetAwaiter() => this;

        public bool IsCompleted => cancellationToken.IsCancellationRequested;

        public void OnCompleted(Action continuation)
        {
            awaiter.OnCompleted(continuation);
        }

        public void UnsafeOnCompleted(Action continuation)
        {
            awaiter.OnCompleted(continuation);
        }

        public void GetResult()
        {
            cancellationToken.ThrowIfCancellationRequested();
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class TaskSchedulerExtensions
    {
        /// <summary>
        /// Makes a scheduler awaitable: <c>await TaskScheduler.Default</c> continues on the pool.
        /// </summary>
        public static TaskSchedulerAwaiter GetAwaiter(this TaskScheduler scheduler)
        {
            return new TaskSchedulerAwaiter(scheduler);
        }
    }
}
