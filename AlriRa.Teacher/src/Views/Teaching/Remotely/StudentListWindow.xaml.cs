/*
 * Student list window that only closes through its button or is dragged by its grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    public partial class StudentListWindow : Window
    {
        public StudentListWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove exceptions are swallowed so a stray click does nothing.
            try { DragMove(); } catch { }
        }
    }
}
