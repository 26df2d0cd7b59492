/*
 * Message dialog that shows the given text and reports the choice through DialogResult: confirm
 * sets true, the other button sets false, and the grid lets the window be dragged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlriRa.Student.Views.Lessoning
{
    /// <summary>
    /// InfoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InfoWindow : Window
    {
        public InfoWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When IsOnlyConfirm is true, the close and cancel buttons are collapsed, so the only way
        /// out is confirmation.
        /// </summary>
        public InfoWindow(string text, bool IsOnlyConfirm = false)
        {
            InitializeComponent();
            if (IsOnlyConfirm == true)
            {
                CloseBtn.Visibility = Visibility.Collapsed;
                CancelBtn.Visibility = Visibility.Collapsed;
            }
            InfoTxt.Text = text;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult can only be set when the window was opened with ShowDialog; otherwise
            // WPF throws.
            DialogResult = false;
            this.Close();
        }

        private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception) { }
        }
    }
}
