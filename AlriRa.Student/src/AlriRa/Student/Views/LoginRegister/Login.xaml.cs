using System.Windows;
using System.Windows.Controls;

namespace AlriRa.Student.Views.LoginRegister
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the sign-in form keeps no state of its own here.
        /// </summary>
        public Login()
        {
            InitializeComponent();
        }

        
    }
}
