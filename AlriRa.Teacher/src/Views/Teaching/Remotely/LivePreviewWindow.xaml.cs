/*
 * Previews a live broadcast in a draggable window. The window holds the stream's share address,
 * and callers set it with SetLiveAddress. The share button copies that address to the clipboard
 * and shows a toast for success or failure. SetContentVis shows or hides the Host element
 * according to the live type.
 */
using AlriRa.Teacher.Models.RemoteLive;
using AlriRa.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Input;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    /// <summary>
    /// LivePreviewWindow.xaml 的交互逻辑
    /// </summary>
    public sealed partial class LivePreviewWindow : Window
    {
        /// <summary>
        /// Set only through SetLiveAddress; ShareLink_Click copies whatever value it holds at the
        /// moment of the click.
        /// </summary>
        private string LiveAddress;

        public LivePreviewWindow()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 分享链接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShareLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Passing copy=true keeps the text on the clipboard after the application exits;
                // clipboard access can throw while another process holds it, and the catch turns
                // that into a retry toast.
                Clipboard.SetDataObject(new DataObject(DataFormats.UnicodeText, this.LiveAddress, true), true);
                Toast.Show("已复制到剪切板", ToastMessageLevel.Msg);
            }
            catch (Exception)
            {
                Toast.Show("复制失败，请稍后重试...", ToastMessageLevel.Msg);
            }
           
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws unless the left button is pressed, so the exception is ignored.
                this.DragMove();
            }
            catch (Exception)
            {
            }
        }

       
        public void SetLiveAddress(string liveAddress)
        {
            this.LiveAddress = liveAddress;
        }

        /// <summary>
        /// Only Camera hides Host. The screen types (whiteboard and shared desktop) show it. Any other
        /// value leaves its visibility unchanged.
        /// </summary>
        public void SetContentVis(LiveType type)
        {
            switch (type)
            {
                case LiveType.Camera:
                    this.Host.Visibility = Visibility.Hidden;
                    break;
                case LiveType.Blank:
                case LiveType.ShareDesktop:
                    this.Host.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
        }
    }
}
