/*
 * Dialog for setting the correct answers on an answer card. Confirm closes it only when the bound
 * AnswerCardViewModel holds at least one answer. IsConfirm tells callers how it closed.
 */
using AlriRa.Teacher.ViewModels.RemoteLive;
using AlriRa.Windows.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    public partial class SetAnswersWindow : Window
    {
        public bool IsConfirm { get; private set; }

        public SetAnswersWindow()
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
            // If DataContext is not an AnswerCardViewModel, the check is skipped and confirm
            // always closes.
            if (DataContext is AnswerCardViewModel vm && !vm.Answers.Any())
            {
                Toast.Show("至少设置一个正确答案");
                return;
            }
            IsConfirm = true;
            Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Exceptions from DragMove, such as when the button is not pressed, are swallowed.
            try { DragMove(); } catch { }
        }
    }
}
