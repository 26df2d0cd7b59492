// Stand-in for CefSharp's process-wide Cef entry points: only what a loader needs to start and query it and to register a scheme; no browser engine, no cache is written.
namespace CefSharp
{
    /// <summary>Settings handed to <see cref="Cef.Initialize(CefSettings)"/>.</summary>
    public class CefSettings
    {
        /// <summary>Folder the page cache would live in. Kept as given; the stand-in writes nothing there.</summary>
        public string CachePath { get; set; }

        /// <summary>Would hand <paramref name="scheme"/> to the engine; with no engine nothing asks its factory.</summary>
        public void RegisterScheme(CefCustomScheme scheme)
        {
            ArgumentNullException.ThrowIfNull(scheme);
        }
    }

    /// <summary>Process-wide start and stop.</summary>
    public static class Cef
    {
        private static readonly object gate = new();

        /// <summary>True after a successful <see cref="Initialize(CefSettings)"/>.</summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>Marks the process as initialised. Returns false if it already was, true otherwise.</summary>
        public static bool Initialize(CefSettings settings)
        {
            ArgumentNullException.ThrowIfNull(settings);
            lock (gate)
            {
                if (IsInitialized)
                {
                    return false;
                }
                IsInitialized = true;
                return true;
            }
        }
    }
}
