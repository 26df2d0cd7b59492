/*
 * Window with no code-behind logic beyond loading its XAML layout in the constructor.
 */
using System.Windows;

namespace AlriRa.Student.Views.LoginRegister
{
    /// <summary>
    /// LoginStart.xaml 的交互逻辑
    /// </summary>
    public partial class LoginStart : Window
    {
        public LoginStart()
        {
            InitializeComponent();
        }
    }
}
