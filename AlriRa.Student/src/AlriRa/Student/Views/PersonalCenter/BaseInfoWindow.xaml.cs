/*
 * A window whose code-behind only loads its XAML; all content and behaviour come from the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlriRa.Student.Views.PersonalCenter
{
    /// <summary>
    /// BaseInfoWindow.xaml 的交互逻辑
    /// </summary> 
    public partial class BaseInfoWindow : Window
    {

        public BaseInfoWindow()
        {
            InitializeComponent();
        }
    }
}
