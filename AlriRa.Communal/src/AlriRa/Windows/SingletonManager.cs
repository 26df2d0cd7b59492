using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace AlriRa.Windows
{
    /// <summary>
    /// One running instance per program. The first instance owns a named mutex and waits on a
    /// named event; a later instance sets that event, so the first brings its oldest open window
    /// back (Application.MainWindow is cleared when a login window closes), and exits.
    /// </summary>
    public sealed class SingletonManager : IDisposable
    {
        private static SingletonManager? current;

        private readonly Mutex mutex;
        private readonly EventWaitHandle handOver;
        private readonly RegisteredWaitHandle? listening;
        private readonly bool isFirst;

        /// <summary>
        /// Takes the program's place, or hands over to the running instance and exits.
        /// </summary>
        /// <param name="name">Names the program; null means the entry assembly's name.</param>
        public SingletonManager(string? name = null) : this(name, exitIfRunning: true)
        {
        }

        private SingletonManager(string? name, bool exitIfRunning)
        {
            name ??= Assembly.GetEntryAssembly()?.GetName().Name;
            mutex = new Mutex(true, $"{name}.Singleton", out isFirst);
            handOver = new EventWaitHandle(false, EventResetMode.AutoReset, $"{name}.HandOver");
            current = this;

            if (isFirst)
            {
                listening = ThreadPool.RegisterWaitForSingleObject(handOver, (_, _) => Restore(), null, Timeout.Infinite, executeOnlyOnce: false);
            }
            else if (exitIfRunning)
            {
                HandOver();
            }
        }

        /// <summary>
        /// Takes the program's place early; a later instance hands over in <see cref="Listening{T}"/>.
        /// </summary>
        public static void Enable()
        {
            current ??= new SingletonManager(null, exitIfRunning: false);
        }

        /// <summary>
        /// Returns the application of the first instance; any later instance hands over and exits
        /// inside this call.
        /// </summary>
        public static T Listening<T>() where T : Application, new()
        {
            Enable();
            if (!current!.isFirst)
            {
                current.HandOver();
            }

            return new T();
        }

        /// <summary>
        /// Starts the program again with <paramref name="arguments"/>, then exits with
        /// <paramref name="exitCode"/>. The names are given up first, so the new process is the
        /// first instance.
        /// </summary>
        public static void Restart(int exitCode = 0, string? arguments = null)
        {
            current?.Dispose();
            Process.Start(new ProcessStartInfo(Environment.ProcessPath!, arguments ?? string.Empty)
            {
                WorkingDirectory = AppContext.BaseDirectory,
            })?.Dispose();
            Environment.Exit(exitCode);
        }

        /// <summary>
        /// Closing the handles frees the names, whichever thread owns the mutex.
        /// </summary>
        public void Dispose()
        {
            listening?.Unregister(null);
            handOver.Dispose();
            mutex.Dispose();
            if (current == this)
            {
                current = null;
            }
        }

        private void HandOver()
        {
            handOver.Set();
            Environment.Exit(0);
        }

        private static void Restore()
        {
            var application = Application.Current;
            application?.Dispatcher.BeginInvoke(new Action(() =>
            {
                var window = application.Windows.OfType<Window>().FirstOrDefault();
                if (window != null)
                {
                    if (window.WindowState == WindowState.Minimized)
                    {
                        window.WindowState = WindowState.Normal;
                    }

                    window.Show();
                    window.Activate();
                }
            }));
        }
    }
}
