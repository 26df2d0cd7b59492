/*
 * A settings dialog whose caller reads IsConfirm after it closes. Cancel closes with false.
 * Confirm closes with true only when a radio button in timePanel is checked; otherwise it shows a
 * toast and leaves the dialog open. The window can be dragged from its grid.
 */
using AlriRa.Windows.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    /// <summary>
    /// AnswerCardSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AnswerCardSettingWindow : Window
    {
        /// <summary>
        /// Starts false, so closing the window any other way also reads as not confirmed.
        /// </summary>
        public bool IsConfirm { get; private set; }

        public AnswerCardSettingWindow()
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
            // Only RadioButtons that are direct children of timePanel count, and IsChecked is
            // bool?, so both null and false are skipped.
            var timeButton = timePanel.Children.OfType<RadioButton>().FirstOrDefault(x => x.IsChecked == true);
            if (timeButton == null)
            {
                // The message says no answer time is set. Returning here keeps the window open and
                // IsConfirm unchanged.
                Toast.Show("未设置答题时间", 2048);
                return;
            }

            IsConfirm = true;

            Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // As in the other dialog, a failed drag when the button is already released is
                // ignored.
                DragMove();
            }
            catch
            {
                
            }
        }
    }
}
