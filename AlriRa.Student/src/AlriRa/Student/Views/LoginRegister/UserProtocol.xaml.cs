/*
 * User-protocol view with no logic of its own beyond loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;


namespace AlriRa.Student.Views.LoginRegister
{
    /// <summary>
    /// UserProtocol.xaml 的交互逻辑
    /// </summary>
    public partial class UserProtocol : UserControl
    {
        public UserProtocol()
        {
            InitializeComponent();
        }
    }
}
