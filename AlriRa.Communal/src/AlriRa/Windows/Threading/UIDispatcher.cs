/*
 * Starts background STA threads that run a caller's action and then a WPF dispatcher loop, and
 * builds TaskSchedulers that post work to a dispatcher. Run wraps the action in a Worker struct
 * whose Start becomes the thread body; GetScheduler installs a DispatcherSynchronizationContext on
 * the calling thread and derives the scheduler from it.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace AlriRa.Windows.Threading
{
    public static class UIDispatcher
    {
        public static void Run(Action action, string name = null)
        {
            // As a background thread it does not keep the process alive once foreground threads
            // end; the apartment state must be set before Start.
            var thread = new Thread(new Worker(action).Start)
            {
                IsBackground = true,
                Name = name
            };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run<T>(Action<T> action, T e, string name = null)
        {
            var thread = new Thread(new Worker<T>(action, e).Start)
            {
                IsBackground = true,
                Name = name
            };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static TaskScheduler GetScheduler(DispatcherPriority priority = DispatcherPriority.Send)
        {
            // Dispatcher.CurrentDispatcher creates a dispatcher for the calling thread if it has
            // none.
            return GetScheduler(Dispatcher.CurrentDispatcher, priority);
        }

        public static TaskScheduler GetScheduler(this Dispatcher dispatcher, DispatcherPriority priority = DispatcherPriority.Send)
        {
            RequiresSTA();
            // This replaces the calling thread's synchronization context, and the new one stays in
            // place after return.
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(dispatcher, priority));

            return TaskScheduler.FromCurrentSynchronizationContext();
        }

        private readonly struct Worker
        {
            private readonly Action action;
            internal Worker(Action action) => this.action = action;

            /// <summary>
            /// The action runs first so it can create windows on this thread; Dispatcher.Run then
            /// blocks and pumps messages until the dispatcher shuts down, and an exception from the
            /// action ends the thread before the loop starts.
            /// </summary>
            internal void Start()
            {
                action();
                Dispatcher.Run();
            }
        }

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
                Dispatcher.Run();
            }
        }

        private static void RequiresSTA()
        {
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
                throw new InvalidOperationException(GetString(nameof(RequiresSTA)));
        }

        private static string GetString(string name)
        {
            ResourceManager resourceManager = new ResourceManager("FxResources.PresentationCore.SR", typeof(UIElement).Assembly);
            return resourceManager.GetString(name, CultureInfo.CurrentUICulture);
        }
    }
}
