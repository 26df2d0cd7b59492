/*
 * Adds StartNew overloads to TaskFactory that fill in an omitted token, creation options or
 * scheduler, and that accept typed Action<T> and Func<T, TResult> with a state value. The typed
 * delegates are wrapped in ActionWrapper or FuncWrapper. The wrapper's Invoke takes object and
 * casts it back to T, so the factory's object-state StartNew can run it. DebuggerHidden keeps the
 * debugger from stepping into these forwarding layers.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;

namespace System.Threading.Tasks
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class TaskFactoryExtensions
    {
        [DebuggerHidden]
        public static Task StartNew(this TaskFactory factory, Action action, TaskScheduler scheduler)
        {
            // The explicit None token and options replace the factory's own defaults rather than
            // inheriting them.
            return factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, scheduler);
        }

        [DebuggerHidden]
        public static Task StartNew(this TaskFactory factory, Action action, TaskCreationOptions creationOptions, TaskScheduler scheduler)
        {
            return factory.StartNew(action, CancellationToken.None, creationOptions, scheduler);
        }

        [DebuggerHidden]
        public static Task StartNew(this TaskFactory factory, Action action, CancellationToken cancellationToken, TaskScheduler scheduler)
        {
            return factory.StartNew(action, cancellationToken, TaskCreationOptions.None, scheduler);
        }

        [DebuggerHidden]
        public static Task StartNew<T>(this TaskFactory factory, Action<T> action, T state)
        {
            // This resolves to TaskFactory.StartNew(Action<object>, object), so the token, options
            // and scheduler come from the factory. Binding Invoke as a delegate boxes the struct
            // wrapper, which then lives as long as the task.
            return factory.StartNew(new ActionWrapper<T>(action).Invoke, state);
        }

        [DebuggerHidden]
        public static Task StartNew<T>(this TaskFactory factory, Action<T> action, T state, TaskScheduler scheduler)
        {
            // The token and options are None here, not the factory's defaults.
            return factory.StartNew(new ActionWrapper<T>(action).Invoke, state, CancellationToken.None, TaskCreationOptions.None, scheduler);
        }

        [DebuggerHidden]
        public static Task StartNew<T>(this TaskFactory factory, Action<T> action, T state, TaskCreationOptions creationOptions)
        {
            // The token and scheduler come from the factory; only the options are given.
            return factory.StartNew(new ActionWrapper<T>(action).Invoke, state, creationOptions);
        }

        [DebuggerHidden]
        public static Task StartNew<T>(this TaskFactory factory, Action<T> action, T state, TaskCreationOptions creationOptions, TaskScheduler scheduler)
        {
            return factory.StartNew(new ActionWrapper<T>(action).Invoke, state, CancellationToken.None, creationOptions, scheduler);
        }

        [DebuggerHidden]
        public static Task StartNew<T>(this TaskFactory factory, Action<T> action, T state, CancellationToken cancellationToken)
        {
            // The options and scheduler come from the factory.
            return factory.StartNew(new ActionWrapper<T>(action).Invoke, state, cancellationToken);
        }

        [DebuggerHidden]
        public static Task StartNew<T>(this TaskFactory factory, Action<T> action, T state, CancellationToken cancellationToken, TaskScheduler scheduler)
        {
            return factory.StartNew(new ActionWrapper<T>(action).Invoke, state, cancellationToken, TaskCreationOptions.None, scheduler);
        }

        [DebuggerHidden]
        public static Task StartNew<T>(this TaskFactory factory, Action<T> action, T state, CancellationToken cancellationToken, TaskCreationOptions creationOptions, TaskScheduler scheduler)
        {
            return factory.StartNew(new ActionWrapper<T>(action).Invoke, state, cancellationToken, creationOptions, scheduler);
        }

        [DebuggerHidden]
        public static Task<TResult> StartNew<TResult>(this TaskFactory factory, Func<TResult> function, TaskScheduler scheduler)
        {
            // This forwards the same way as the Action overloads, for functions that return a
            // result.
            return factory.StartNew(function, CancellationToken.None, TaskCreationOptions.None, scheduler);
        }

        [DebuggerHidden]
        public static Task<TResult> StartNew<TResult>(this TaskFactory factory, Func<TResult> function, TaskCreationOptions creationOptions, TaskScheduler scheduler)
        {
            return factory.StartNew(function, CancellationToken.None, creationOptions, scheduler);
        }

        [DebuggerHidden]
        public static Task<TResult> StartNew<TResult>(this TaskFactory factory, Func<TResult> function, CancellationToken cancellationToken, TaskScheduler scheduler)
        {
            return factory.StartNew(function, cancellationToken, TaskCreationOptions.None, scheduler);
        }

        [DebuggerHidden]
        public static Task<TResult> StartNew<T, TResult>(this TaskFactory factory, Func<T, TResult> function, T state)
        {
            // The typed state travels as object. An int state of 5 is boxed here and unboxed back
            // to 5 in FuncWrapper.Invoke.
            return factory.StartNew(new FuncWrapper<T, TResult>(function).Invoke, state);
        }

        [DebuggerHidden]
        public static Task<TResult> StartNew<T, TResult>(this TaskFactory factory, Func<T, TResult> function, T state, TaskScheduler scheduler)
        {
            return factory.StartNew(new FuncWrapper<T, TResult>(function).Invoke, state, CancellationToken.None, TaskCreationOptions.None, scheduler);
        }

        [DebuggerHidden]
        public static Task<TResult> StartNew<T, TResult>(this TaskFactory factory, Func<T, TResult> function, T state, TaskCreationOptions creationOptions)
        {
            return factory.StartNew(new FuncWrapper<T, TResult>(function).Invoke, state, creationOptions);
        }

        [DebuggerHidden]
        public static Task<TResult> StartNew<T, TResult>(this TaskFactory factory, Func<T, TResult> function, T state, TaskCreationOptions creationOptions, TaskScheduler scheduler)
        {
            return factory.StartNew(new FuncWrapper<T, TResult>(function).Invoke, state, CancellationToken.None, creationOptions, scheduler);
        }

        [DebuggerHidden]
        public static Task<TResult> StartNew<T, TResult>(this TaskFactory factory, Func<T, TResult> function, T state, CancellationToken cancellationToken)
        {
            return factory.StartNew(new FuncWrapper<T, TResult>(function).Invoke, state, cancellationToken);
        }

        [DebuggerHidden]
        public static Task<TResult> StartNew<T, TResult>(this TaskFactory factory, Func<T, TResult> function, T state, CancellationToken cancellationToken, TaskScheduler scheduler)
        {
            return factory.StartNew(new FuncWrapper<T, TResult>(function).Invoke, state, cancellationToken, TaskCreationOptions.None, scheduler);
        }

        [DebuggerHidden]
        public static Task<TResult> StartNew<T, TResult>(this TaskFactory factory, Func<T, TResult> function, T state, CancellationToken cancellationToken, TaskCreationOptions creationOptions, TaskScheduler scheduler)
        {
            return factory.StartNew(new FuncWrapper<T, TResult>(function).Invoke, state, cancellationToken, creationOptions, scheduler);
        }

        /// <summary>
        /// Holds the typed action so the factory, which passes state only as object, can call it.
        /// The readonly struct keeps the field fixed after construction.
        /// </summary>
        private readonly struct ActionWrapper<T>
        {
            private readonly Action<T> action;

            [DebuggerHidden]
            internal ActionWrapper(Action<T> action)
            {
                // A null action throws here, before any task is created.
                this.action = action ?? throw new ArgumentNullException(nameof(action));
            }

            [DebuggerHidden]
            internal void Invoke(object obj)
            {
                // The wrapper is private and only these overloads pass state of type T, so the
                // cast back to T matches; for a value type it unboxes.
                action((T)obj);
            }
        }

        /// <summary>
        /// Plays the same role as ActionWrapper for functions; the function's result becomes the
        /// task's result unchanged.
        /// </summary>
        private readonly struct FuncWrapper<T, TResult>
        {
            private readonly Func<T, TResult> function;

            [DebuggerHidden]
            internal FuncWrapper(Func<T, TResult> function)
            {
                // A null function throws here, before any task is created.
                this.function = function ?? throw new ArgumentNullException(nameof(function));
            }

            [DebuggerHidden]
            internal TResult Invoke(object arg)
            {
                return function((T)arg);
            }
        }
    }
}
