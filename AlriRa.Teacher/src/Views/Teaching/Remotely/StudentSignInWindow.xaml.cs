/*
 * Student sign-in window with no close logic of its own; its grid can be dragged to move it.
 */
using System.Windows;
using System.Windows.Input;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    public partial class StudentSignInWindow : Window
    {
        public StudentSignInWindow()
        {
            InitializeComponent();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try { DragMove(); } catch { }
        }
    }
}
