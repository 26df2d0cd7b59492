using System.Windows.Controls;

namespace AlriRa.Student.Windows.Views
{
    /// <summary>
    /// Interaction logic for LoadingAnimation.xaml
    /// </summary>
    public partial class LoadingAnimation : UserControl
    {
        public LoadingAnimation()
        {
            // The markup holds only an empty Grid, so nothing is drawn.
            InitializeComponent();
        }
    }
}
