/*
 * User control with no logic of its own beyond loading its XAML layout in the constructor.
 */
using System.Windows.Controls;

namespace AlriRa.Student.Views.Lessoning
{
    /// <summary>
    /// LiveOperateControl.xaml 的交互逻辑
    /// </summary>
    public partial class LiveOperateControl : UserControl
    {
        
        public LiveOperateControl()
        {
            InitializeComponent();
        }
    }
}
