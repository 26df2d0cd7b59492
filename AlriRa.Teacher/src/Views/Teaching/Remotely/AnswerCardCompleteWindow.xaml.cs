/*
 * A draggable dialog that closes on its button and lets a radio button be unchecked by clicking it
 * a second time in a row. OriBtn holds the last clicked radio button between clicks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    public partial class AnswerCardCompleteWindow : Window
    {
        /// <summary>
        /// Last radio button clicked; null before any click and after a second click has cleared
        /// it.
        /// </summary>
        RadioButton OriBtn;

        public AnswerCardCompleteWindow()
        {
            InitializeComponent();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws if the left button is no longer pressed, and the empty catch
                // ignores that.
                DragMove();
            }
            catch
            {
                
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void radioBtn_Click(object sender, RoutedEventArgs e)
        {

            if (sender is RadioButton radioButton)
            {
                // The first click on a button only records it and keeps WPF's normal checking. A
                // second click on the same checked button unchecks it and forgets it, so a third
                // click counts as a first click again.
                if (OriBtn != radioButton)
                {
                    OriBtn = radioButton;
                    return;
                }
                if (radioButton.IsChecked == true)
                {
                    radioButton.IsChecked = false;
                    OriBtn = null;
                }
            }
        }
    }
}
