/*
 * A user control whose code-behind only loads its XAML; it has no logic of its own.
 */
using AlriRa.Student.Properties;
using System.Windows;
using System.Windows.Controls;

namespace AlriRa.Student.Views.Preparing
{
    /// <summary>
    /// PersonalCenter.xaml 的交互逻辑
    /// </summary>
    public sealed partial class PersonalCenter : UserControl
    {
        public PersonalCenter()
        {
            InitializeComponent();
        }
    }
}
