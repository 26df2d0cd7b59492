/*
 * Sign-in dialog with confirm and cancel buttons and a draggable grid. Both buttons close the
 * window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    public partial class SignInWindow : Window
    {
        /// <summary>
        /// Set true only by the confirm button. It is false when the window closes through the
        /// cancel button or any other way.
        /// </summary>
        public bool IsConfirm { get; private set; }

        public SignInWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            IsConfirm = false;
            Close();
        }

        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            IsConfirm = true;
            Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try { DragMove(); } catch { }
        }
    }
}
