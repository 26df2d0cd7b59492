/*
 * Loading indicator with a LoadText property that has a default message until set. The "Loading"
 * storyboard from its resources starts when the indicator becomes visible and stops when it is
 * hidden.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlriRa.Student.Views.Loading
{
    /// <summary>
    /// LoadingControl.xaml 的交互逻辑
    /// </summary>
    public sealed partial class LoadingControl : UserControl
    {
        public static readonly DependencyProperty
        LoadTextProperty
        = DependencyProperty.Register("LoadText",
                                       typeof(string),
                                       typeof(LoadingControl),
                                       new PropertyMetadata("加载中,请稍候..."));

        public string LoadText
        {
            get => (string)GetValue(LoadTextProperty);
            set => SetValue(LoadTextProperty, value);
        }

        public LoadingControl()
        {
            InitializeComponent();
        }

        private void Indicator_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // FindResource throws if the key is missing, so the null check only catches a resource
            // that is not a Storyboard.
            var storyboard = FindResource("Loading") as System.Windows.Media.Animation.Storyboard;
            if (storyboard != null)
            {
                // NewValue holds the indicator's new IsVisible flag.
                if ((bool)e.NewValue)
                {
                    storyboard.Begin();
                }
                else
                {
                    storyboard.Stop();
                }
            }
        }
    }
}
