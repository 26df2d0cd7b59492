/*
 * Lets the user drag a popup by its border, and reruns the view model's tab selection whenever the
 * control becomes visible.
 */
using AlriRa.Teacher.Models;
using AlriRa.Teacher.ViewModels.Messages;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlriRa.Teacher.Views.Preparing
{
    /// <summary>
    /// Message.xaml 的交互逻辑
    /// </summary>
    public sealed partial class Message : ModuleBase
    {
        /// <summary>
        /// Press position relative to this control; the default (0,0) means no drag is active, so a
        /// press exactly at the origin never drags.
        /// </summary>
        private Point lastMousePoint = new Point();

        public Message() : base(Features.Message)
        {
            InitializeComponent();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => lastMousePoint = e.GetPosition(this);

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => lastMousePoint = new Point();

        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (lastMousePoint != new Point())
                {
                    var newMousePoint = e.GetPosition(this);

                    // Shifts the popup by the movement since the last event, e.g. from (10,10) to
                    // (15,8) moves it 5 right, 2 up.
                    pop.HorizontalOffset += newMousePoint.X - lastMousePoint.X;
                    pop.VerticalOffset += newMousePoint.Y - lastMousePoint.Y;

                    lastMousePoint = newMousePoint;
                }
            }
        }

        private void ModuleBase_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (bool.Parse(e.NewValue.ToString()))
            {
                // Passes the current tab index; nothing runs if DataContext is not a
                // MessageViewModel.
                if (DataContext is MessageViewModel model)
                {
                    model.SelectedCommand.Execute(tabControl.SelectedIndex);
                }
            }
        }
    }
}
