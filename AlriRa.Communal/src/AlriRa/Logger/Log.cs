/*
 * Binds Log to the Default channel under a non-generic name.
 */
namespace AlriRa.Logger
{
    public sealed class Log : Log<Default>
    {
    }
}
