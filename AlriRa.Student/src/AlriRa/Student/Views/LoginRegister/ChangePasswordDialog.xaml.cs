/*
 * A prompt dialog centred on the owner window passed in, with its two buttons relabelled; choosing
 * the first button sets a true dialog result.
 */
using AlriRa.Student.Properties;
using AlriRa.Windows;
using System.Windows;

namespace AlriRa.Student.Views.LoginRegister
{
    /// <summary>
    /// ChangePasswordDialog.xaml 的交互逻辑
    /// </summary>
    public sealed partial class ChangePasswordDialog : DialogBase
    {
        public ChangePasswordDialog(Window owner) : base(DialogType.OK, true)
        {
            this.InitializeComponent();
            this.OK.Text = @"去修改";
            this.Cancel.Text = @"以后";
            this.Owner = owner;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// In WPF, assigning DialogResult closes a window opened with ShowDialog, and ShowDialog
        /// then returns true to the caller.
        /// </summary>
        protected override void OnOK()
        {
            this.DialogResult = true;
        }
    }
}
