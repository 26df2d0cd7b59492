/*
 * A Yes-type dialog centred on the given owner window; pressing OK sets DialogResult to true,
 * which closes it when it is shown modally.
 */
using System.Windows;
using AlriRa.Extensions;
using AlriRa.Windows;

namespace AlriRa.Teacher.Views.LoginRegister
{
	/// <summary>
	/// 修改密码对话框。
	/// </summary>
	public sealed partial class ChangePasswordDialog : DialogBase
	{
		/// <summary>
		/// 初始化一个 <see cref="ChangePasswordDialog"/> 类的新实例。
		/// </summary>
		/// <param name="owner">所有者。</param>
		public ChangePasswordDialog( Window owner ) : base( DialogType.Yes, true )
		{
			InitializeComponent();

			OK.Text = "去修改";
			Cancel.Text = "以后";
			// The owner must be set before the dialog is shown so that CenterOwner can place it
			// over this window.
			Owner = owner;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}

		/// <inheritdoc/>
		protected override void OnOK() => DialogResult = true;
	}
}
