/*
 * Dialog for starting or stopping a class rest. On load, flag decides which of two panel pairs is
 * shown. Confirm reads the checked radio button's Tag, multiplies it by 60 and passes the result
 * to StartRest on the RemotelyViewModel held in DataContext. Cancel calls StopRest on that view
 * model. Every button handler ends by closing the window.
 */
using AlriRa.Teacher.ViewModels.RemoteLive;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    /// <summary>
    /// ClassRestWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ClassRestWindow : Window
    {
        /// <summary>
        /// 初始化ClassRestWindow
        /// </summary>
        /// <param name="flag">下课标识符</param>
        public ClassRestWindow(bool flag)
        {
            this.InitializeComponent();
            Loaded += (s, e) =>
            {
                // True shows sp1 and sp3 and hides sp and sp2, while false does the reverse, so
                // exactly one panel of each pair is visible.
                if (flag)
                {
                    this.sp.Visibility = Visibility.Collapsed;
                    this.sp1.Visibility = Visibility.Visible;
                    this.sp2.Visibility = Visibility.Collapsed;
                    this.sp3.Visibility = Visibility.Visible;
                }
                else
                {
                    this.sp.Visibility = Visibility.Visible;
                    this.sp1.Visibility = Visibility.Collapsed;
                    this.sp2.Visibility = Visibility.Visible;
                    this.sp3.Visibility = Visibility.Collapsed;
                }
            };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is no longer pressed, and the empty catch
                // keeps that from escaping the handler.
                this.DragMove();
            }
            catch (Exception) { }
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // Only direct children of spTime are searched. If none is checked the result is null,
            // no rest starts, but the window still closes.
            RadioButton checkedRadioButton = this.spTime.Children.OfType<RadioButton>().Where(x => x.IsChecked == true).FirstOrDefault();
            if (checkedRadioButton is not null)
            {
                // For example, Tag "10" gives 600. A Tag that isn't an integer makes Parse throw.
                int timeLength = int.Parse(checkedRadioButton.Tag.ToString(), CultureInfo.CurrentCulture) * 60;
                // With any other DataContext the chosen length is silently dropped.
                if (this.DataContext is RemotelyViewModel remotelyViewModel)
                {
                    remotelyViewModel.StartRest(timeLength);
                }
            }
            this.Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is RemotelyViewModel remotelyViewModel)
            {
                remotelyViewModel.StopRest();
            }
            this.Close();
        }
    }
}
