/*
 * Code-behind for a borderless-style window: pressing the left mouse button on its grid drags the
 * window, and the button closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlriRa.Student.Views.Lessoning
{
    /// <summary>
    /// AnswerCardWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AnswerCardWindow : Window
    {
        public AnswerCardWindow()
        {
            InitializeComponent();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left mouse button is no longer down, so any exception
                // is ignored.
                DragMove();
            }
            catch (Exception) { }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
