// Program.cs and UpdateManager.cs import this namespace; the SingletonManager they use is the
// shared library's AlriRa.Windows.SingletonManager (a global using in AlriRa.Updater.csproj).
namespace AlriRa.Updater.Windows
{
}
