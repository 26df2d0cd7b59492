/*
 * Builds WPF DispatcherTimers that run a callback every given number of seconds at normal
 * priority. Both overloads ignore the timer passed in and create a new one. The returned timer is
 * not yet started, so the caller must keep it and call Start on it.
 */
using System;
using System.Windows.Threading;

namespace AlriRa.Teacher.Entity.Utility
{
    public static class TimeClockFunction
    {
        /// <summary>
        /// 定时器方法
        /// </summary>
        /// <param name="dispatcherTimer">计时器</param>
        /// <param name="seconds">多久一次</param>
        /// <param name="action">执行方法</param>
        /// <returns>DispatcherTimer，已经赋值Interval和Tick的一个DispatcherTimer</returns>
        public static DispatcherTimer DispatcherTimeFunc(DispatcherTimer dispatcherTimer, double seconds, Action action)
        {
            dispatcherTimer = new DispatcherTimer(DispatcherPriority.Normal);
            dispatcherTimer.Interval = TimeSpan.FromSeconds(seconds);
            dispatcherTimer.Tick += (a, b) => { action(); };
            return dispatcherTimer;
        }

        /// <summary>
        /// 定时器方法
        /// </summary>
        /// <param name="dispatcherTimer">计时器</param>
        /// <param name="seconds">多久一次</param>
        /// <param name="action">执行方法</param>
        /// <returns>DispatcherTimer，已经赋值Interval和Tick的一个DispatcherTimer</returns>
        public static DispatcherTimer DispatcherTimeFunc<T>(DispatcherTimer dispatcherTimer, double seconds, Action<T> action) where T : class
        {
            var type = typeof(T);
            // One instance of T is created here through its public parameterless constructor, and
            // that same object is handed to every tick. A type without such a constructor makes
            // Activator throw.
            var instance = Activator.CreateInstance(type) as T;
            dispatcherTimer = new DispatcherTimer(DispatcherPriority.Normal);
            dispatcherTimer.Interval = TimeSpan.FromSeconds(seconds);
            dispatcherTimer.Tick += (a, b) => { action(instance); };
            return dispatcherTimer;
        }
    }
}
