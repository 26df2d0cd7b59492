/*
 * Internal enum naming three client platforms: web, Windows and Android.
 */
namespace AlriRa.Teacher.Models.LoginRegister
{
    internal enum ClientType
    {
        WEB,

        WINDOWS,

        ANDROID
    }
}
