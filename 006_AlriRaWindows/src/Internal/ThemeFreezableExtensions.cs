using System.Windows;
namespace AlriRa.Windows
{
    /// <summary>
    /// Assembly-private copy of the Frozen() helper that ThemeResources calls, so this theme
    /// assembly does not depend on AlriRa.Communal (whose public System.Windows.FreezableExtensions
    /// has the same method). Being in namespace AlriRa.Windows, it is found before the
    /// System.Windows one, and being internal it never clashes with it in callers.
    /// </summary>
    internal static class ThemeFreezableExtensions
    {
        /// <summary>Freezes the object when it can be frozen and returns the same instance.</summary>
        public static T Frozen<T>(this T freezable) where T : Freezable
        {
            if (freezable is null)
                throw new System.ArgumentNullException(nameof(freezable));
            if (freezable.CanFreeze)
                freezable.Freeze();
            return freezable;
        }
    }
}
