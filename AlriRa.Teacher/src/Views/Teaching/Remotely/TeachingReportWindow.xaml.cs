/*
 * Teaching report window that only loads its XAML content.
 */
using System.Windows;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    public partial class TeachingReportWindow : Window
    {
        public TeachingReportWindow()
        {
            InitializeComponent();
        }
    }
}
