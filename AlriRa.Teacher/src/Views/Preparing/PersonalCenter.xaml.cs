/*
 * Code-behind for a WPF user control; its constructor only calls InitializeComponent to build the
 * content declared in XAML.
 */
using AlriRa.Communal;
using AlriRa.Teacher.ViewModels;
using System.Windows.Controls;

namespace AlriRa.Teacher.Views.Preparing
{
    /// <summary>
    /// PersonalCenter.xaml 的交互逻辑
    /// </summary>
   
    public partial class PersonalCenter : UserControl
    {
        public PersonalCenter()
        {
            InitializeComponent();
         }

       
   }
}
