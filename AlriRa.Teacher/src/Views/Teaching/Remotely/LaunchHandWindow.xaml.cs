/*
 * Shows and animates the floating raised-hand window that is tied to a RemotelyViewModel taken
 * from DataContext. Dragging the window moves it. The close button ends an active student call
 * before closing. StartStoryBoard slides the window by TargetLocation minus OriLocation while
 * shrinking it, then hides it and sets two view model flags. Normal shows the window again and
 * grows it back to full scale. Both animations target the window's RenderTransform group, so its
 * XAML layout has to match the property paths.
 */
using AlriRa.Teacher.ViewModels.RemoteLive;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Controls;
using System;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    /// <summary>
    /// LaunchHandWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LaunchHandWindow : Window
    {
        /// <summary>
        /// The end point uses the same coordinates as OriLocation; StartStoryBoard uses only the
        /// difference between the two points, not either point on its own.
        /// </summary>
        public Point TargetLocation { get; set; }
        public Point OriLocation { get; set; }

        /// <summary>
        /// Taken from DataContext the first time StartStoryBoard runs and kept for later calls,
        /// even if DataContext changes afterwards.
        /// </summary>
        RemotelyViewModel VM;
        public LaunchHandWindow()
        {
            InitializeComponent();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws InvalidOperationException unless the left mouse button is down, so a
            // failure is swallowed and the window stays where it is.
            try
            {
                this.DragMove();
            }
            catch
            {

            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is RemotelyViewModel VM)
            {
                // The call is stopped only while the view model shows the end-call label; the
                // window closes in either case.
                if (VM.CallContent == "结束连麦")
                {
                    VM.StopCallStudent();
                }
            }

            this.Close();
        }

        private void CallBtn_Click(object sender, RoutedEventArgs e)
        {
            if(sender is Button btn)
            {
                // Clicking while the button shows the end-call label clears the selection in the
                // hand list.
                if(btn.Content.ToString()== "结束连麦")
                {
                    this.handBox.SelectedItem = null;
                }
            }
        }

        /// <summary>
        /// Moves the window by TargetLocation minus OriLocation while shrinking it to 0.01 scale over
        /// 1 s, then hides it. RenderTransform must be a
        /// TransformGroup with a ScaleTransform at index 1 and a TranslateTransform at index 3.
        /// Otherwise the property paths fail when the storyboard begins.
        /// </summary>
        public void StartStoryBoard()
        {
            // Caches the view model here because the Completed handler below uses VM after the
            // animation ends.
            if(VM == null)
            {
                if(this.DataContext is RemotelyViewModel vm)
                    VM = vm;
            }

            Storyboard storyboard = new Storyboard();
            //读取屏幕分辨率
            double dpiWidthFactor = VisualTreeHelper.GetDpi(this).DpiScaleX;
            //DoubleAnimation左移动画
            DoubleAnimationUsingKeyFrames DoubleLeftX = new DoubleAnimationUsingKeyFrames();
            // The offset runs from 0 to the full difference in 1 s; for example, OriLocation
            // (400,300) and TargetLocation (900,50) end at X = 500.
            DoubleLeftX.KeyFrames.Add(new EasingDoubleKeyFrame
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 0
            });
            DoubleLeftX.KeyFrames.Add(new EasingDoubleKeyFrame
            {
                KeyTime = TimeSpan.FromSeconds(1),
                Value = (TargetLocation.X - OriLocation.X),
            });
            Storyboard.SetTargetProperty(DoubleLeftX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.X)"));
            Storyboard.SetTarget(DoubleLeftX, this);

            //DoubleAnimation上移动画
            DoubleAnimationUsingKeyFrames DoubleTopY = new DoubleAnimationUsingKeyFrames();
            DoubleTopY.KeyFrames.Add(new EasingDoubleKeyFrame
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 0
            });
            // With the same example, Y ends at 50 - 300 = -250, so the window moves up while it
            // moves right.
            DoubleTopY.KeyFrames.Add(new EasingDoubleKeyFrame
            {
                KeyTime = TimeSpan.FromSeconds(1),
                Value = (TargetLocation.Y - OriLocation.Y),
            });
            Storyboard.SetTargetProperty(DoubleTopY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.Y)"));
            Storyboard.SetTarget(DoubleTopY, this);

            //DoubleAnimation缩放动画
            DoubleAnimation dt = new DoubleAnimation()
            {
                From = 1,
                To = 0.01,//设置为0有时候会影响显示效果
                Duration = new Duration(TimeSpan.FromSeconds(1))// 1秒
            };
            Storyboard.SetTargetProperty(dt, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleX)"));
            Storyboard.SetTarget(dt, this);
            // ScaleY gets its own animation with the same From, To and Duration as ScaleX, so both
            // axes shrink evenly to 0.01.
            DoubleAnimation dtY = new DoubleAnimation()
            {
                From = 1,
                To = 0.01,//设置为0有时候会影响显示效果
                Duration = new Duration(TimeSpan.FromSeconds(1))// 1秒
            };
            Storyboard.SetTargetProperty(dtY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleY)"));
            Storyboard.SetTarget(dtY, this);
            storyboard.Children.Add(DoubleLeftX);
            storyboard.Children.Add(DoubleTopY);
            storyboard.Children.Add(dt);
            storyboard.Children.Add(dtY);
            // The window is hidden, not closed, so Normal can show it again; the flags are set
            // through Dispatcher.Invoke on the window's dispatcher.
            storyboard.Completed += (s, e) =>
            {
                this.Visibility = Visibility.Hidden;
                Dispatcher.Invoke(() =>
                {
                    VM.IsShowHand = true;
                    VM.IsShowStudent = true;
                });
            };
            storyboard.Begin();
        }

        public void Normal()
        {
            // Makes the window visible first, so the scale animation from 0.01 back to 1 over 1 s
            // can be seen.
            this.Visibility = Visibility.Visible;

            Storyboard storyboard = new Storyboard();//动画组合器
            DoubleAnimation translateTransformX = new DoubleAnimation
            {
                To = 0.00//在启用动画的这个轴上初始位置被忽略，所以你可以从任意地方开始，以Translate的X偏移为例：以动画启用前的位置为准，以自己设置的偏移为末尾位置，播放这个动画
            };
            translateTransformX.Duration = new Duration(TimeSpan.FromSeconds(1));//动画时间
            Storyboard.SetTargetProperty(translateTransformX, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.X)"));
            Storyboard.SetTarget(translateTransformX, this);
            DoubleAnimation translateTransformY = new DoubleAnimation
            {
                To = 0.00//在启用动画的这个轴上初始位置被忽略，所以你可以从任意地方开始，以Translate的X偏移为例：以动画启用前的位置为准，以自己设置的偏移为末尾位置，播放这个动画
            };
            translateTransformY.Duration = new Duration(TimeSpan.FromSeconds(1));//动画时间
            Storyboard.SetTargetProperty(translateTransformY, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[3].(TranslateTransform.Y)"));
            Storyboard.SetTarget(translateTransformY, this);
            //?缩放动画1
            DoubleAnimation dt = new DoubleAnimation()
            {
                From = 0.01,
                To = 1,
                Duration = new Duration(TimeSpan.FromSeconds(1))// 1秒
            };
            Storyboard.SetTargetProperty(dt, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleX)"));
            Storyboard.SetTarget(dt, this);
            //?缩放动画2
            DoubleAnimation dt2 = new DoubleAnimation()
            {
                From = 0.01,
                To = 1,
                Duration = new Duration(TimeSpan.FromSeconds(1))// 1秒
            };
            Storyboard.SetTargetProperty(dt2, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[1].(ScaleTransform.ScaleY)"));
            Storyboard.SetTarget(dt2, this);
            //?将动画加入进storyboard
            storyboard.Children.Add(dt);
            storyboard.Children.Add(dt2);
            //?播放还原动画
            storyboard.Begin();
        }
    }
}
