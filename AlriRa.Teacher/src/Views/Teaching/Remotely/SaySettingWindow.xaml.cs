/*
 * Dialog for choosing speaking strategies. Its two buttons both close the window and set
 * IsConfirm, which callers read afterwards to tell a confirm from a cancel. The title grid lets
 * the user drag the window.
 */
using AlriRa.Teacher.ViewModels.RemoteLive;
using AlriRa.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    public partial class SaySettingWindow : Window
    {
        public bool IsConfirm { get; private set; }

        public SaySettingWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            IsConfirm = false;
            Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left mouse button is not down, so the exception is
            // swallowed to keep the click harmless.
            try { DragMove(); } catch { }
        }

        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            // Confirm is refused while strategy 2 or 3 is checked but its combo box has no
            // selection. The window stays open and IsConfirm keeps its value.
            if ((strategyCb2.IsChecked == true && strategy2cbx.SelectedItem == null)
                || (strategyCb3.IsChecked == true && strategy3cbx.SelectedItem == null))
            {
                Toast.Show("请先选择说话策略");
                return;
            }
            IsConfirm = true;
            Close();
        }
    }
}
