/*
 * Starts the updater: it holds a SingletonManager for the whole run, applies pending file changes,
 * and then runs the WPF application.
 */
using AlriRa.Updater.Windows;

namespace AlriRa.Updater
{
    internal static class Program
    {
        /// <summary>
        /// WPF requires the UI thread to be single-threaded apartment.
        /// </summary>
        [System.STAThread]
        static void Main()
        {
            using (_ = new SingletonManager(null))
            {
                // Pending changes are applied before the App is created, so this work happens
                // before any window is shown.
                AutoUpdater.DoChange();

                new App
                {
                }.Run();
            }
        }
    }
}
