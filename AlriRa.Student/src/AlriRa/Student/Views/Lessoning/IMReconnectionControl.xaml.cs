/*
 * User control whose button retries the TIM login with the app id, user id and signature held in
 * DataManager.Instance, and logs a TIMException to the default log rather than letting it escape.
 */
using System.Windows.Controls;
using System.Windows;
using System;
using AlriRa.Student.ViewModels.Lessoning;
using AlriRa.QCloud.TIM;
using AlriRa.Logger;

namespace AlriRa.Student.Views.Lessoning
{
    /// <summary>
    /// IMReconnectionControl.xaml 的交互逻辑
    /// </summary>
    public partial class IMReconnectionControl : UserControl
    {
        public IMReconnectionControl()
        {
            InitializeComponent();
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SDKAppId is cast to ulong to match LoginAsync's parameter.
                await TIManager.LoginAsync((ulong)DataManager.Instance.SDKAppId, DataManager.Instance.userId, DataManager.Instance.UserSig).ConfigureAwait(false);
            }
            catch (TIMException ex)
            {
                Log<Default>.Error("重新登录IM异常:" + ex.Message);
            }
        }
    }
}
