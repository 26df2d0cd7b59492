/*
 * Code-behind for a user control whose content comes entirely from its XAML.
 */
using System.Windows.Controls;

namespace AlriRa.Teacher.Views.Teaching.Observe
{
    public partial class LiveOperateControl : UserControl
    {
        public LiveOperateControl()
        {
            InitializeComponent();
        }
    }
}
