using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace AlriRa.Windows
{
    /// <summary>
    /// The clients' window base: a window that announces changes of its own properties, so its
    /// XAML can bind to them.
    /// </summary>
    public class ChromeWindow : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A window that, while open, prevents the user from leaving (log out, exit) and says why.
    /// </summary>
    public interface IPreventable
    {
        string Reason { get; }
    }
}
