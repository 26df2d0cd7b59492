using System.Windows.Controls;

namespace AlriRa.Student.Views.Lessoning
{
    /// <summary>
    /// Interaction logic for LiveControl.xaml
    /// </summary>
    public partial class LiveControl : UserControl
    {
        public LiveControl()
        {
            InitializeComponent();
        }
    }
}
