using System.Windows.Controls;

namespace AlriRa.Student.Windows.Views
{
    /// <summary>
    /// Interaction logic for PopupMessage.xaml
    /// </summary>
    public partial class PopupMessage : UserControl
    {
        public PopupMessage()
        {
            // The markup holds only an empty Grid, so nothing is drawn.
            InitializeComponent();
        }
    }
}
