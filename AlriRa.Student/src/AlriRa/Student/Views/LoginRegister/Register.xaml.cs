/*
 * Registration view whose code-behind only loads its XAML layout in the constructor.
 */
using System.Windows;
using System.Windows.Controls;


namespace AlriRa.Student.Views.LoginRegister
{
    /// <summary>
    /// Register.xaml 的交互逻辑
    /// </summary>
    public partial class Register : UserControl
    {
        public Register()
        {
            InitializeComponent();
        }
        
    }
}
