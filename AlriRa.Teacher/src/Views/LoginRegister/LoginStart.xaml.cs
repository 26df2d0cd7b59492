using System.Windows;

namespace AlriRa.Teacher.Views.LoginRegister
{
    /// <summary>
    /// LoginStart.xaml 的交互逻辑：登录注册各界面的宿主窗口（App 的 StartupUri）。
    /// </summary>
    public partial class LoginStart : Window
    {
        public LoginStart()
        {
            InitializeComponent();
        }
    }
}
