/*
 * Fades the attached window in from transparent when it loads and out to transparent before it
 * closes, each over 500 ms, by animating Opacity. The first Closing is cancelled and the fade-out
 * runs. When the fade-out completes it calls Close again, and the flag lets that second close
 * through.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace AlriRa.Teacher.Windows.Behaviors
{
    public class FadeBehavior : Behavior<Window>
    {
        /// <summary>
        /// Set when the fade-out starts; while it is false, Closing is cancelled so the animation
        /// can play first.
        /// </summary>
        private bool isFlag;
        protected override void OnAttached()
        {
            AssociatedObject.Loaded += this.AssociatedObject_Loaded;
            AssociatedObject.Closing += this.AssociatedObject_Closing;
        }

        /// <summary>
        /// Removes both handlers that OnAttached added, so a detached window neither fades nor has
        /// its close cancelled.
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= this.AssociatedObject_Loaded;
            AssociatedObject.Closing -= this.AssociatedObject_Closing;
        }

        private void AssociatedObject_Closing(object sender, CancelEventArgs e)
        {
            if (!isFlag)
            {
                e.Cancel = true;
                // Setting the flag before Begin means the Close from the Completed handler is not
                // cancelled again, which avoids an endless fade-and-cancel loop.
                isFlag = true;
                Storyboard sb = new();
                DoubleAnimationUsingKeyFrames dkfs = new();
                Storyboard.SetTargetProperty(dkfs, new PropertyPath("(UIElement.Opacity)"));
                Storyboard.SetTarget(dkfs, AssociatedObject);
                var first = new EasingDoubleKeyFrame()
                {
                    KeyTime = TimeSpan.FromMilliseconds(0),
                    Value = 1
                };
                dkfs.KeyFrames.Add(first);
                var end = new EasingDoubleKeyFrame()
                {
                    KeyTime = TimeSpan.FromMilliseconds(500),
                    Value = 0
                };
                dkfs.KeyFrames.Add(end);
                sb.Children.Add(dkfs);
                // Close here raises Closing a second time; with the flag set, that close proceeds
                // normally.
                sb.Completed += (s1, e1) =>
                {
                    this.AssociatedObject.Close();
                };
                sb.Begin();
            }
        }

        /// <summary>
        /// Stays subscribed until OnDetaching, so every Loaded event restarts the fade-in from 0 to
        /// 1.
        /// </summary>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            Storyboard sb = new();
            DoubleAnimationUsingKeyFrames dkfs = new();
            Storyboard.SetTargetProperty(dkfs, new PropertyPath("(UIElement.Opacity)"));
            Storyboard.SetTarget(dkfs, AssociatedObject);
            var first = new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(0),
                Value = 0
            };
            dkfs.KeyFrames.Add(first);
            var end = new EasingDoubleKeyFrame()
            {
                KeyTime = TimeSpan.FromMilliseconds(500),
                Value = 1
            };
            dkfs.KeyFrames.Add(end);
            sb.Children.Add(dkfs);
            sb.Begin();
        }
    }
}
