/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace AlriRa.Teacher.Views.LoginRegister
{
    /// <summary>
    /// ChooseSchoolPage.xaml 的交互逻辑
    /// </summary>
    public sealed partial class ChooseSchoolPage : UserControl
    {
        public ChooseSchoolPage()
        {
            InitializeComponent();
        }
    }
}
