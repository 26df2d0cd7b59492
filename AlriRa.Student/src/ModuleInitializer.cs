/// <summary>
/// Runs the integrity check on the application base directory when the module loads.
/// </summary>
internal class ModuleInitializer
{
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Initialize()
    {
        System.Security.Integrality.Verify(null);
    }
}
