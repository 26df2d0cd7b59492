// Stand-in for DesktopUniversalCustomControl: MessageDialog as reached from the root namespace (a caller imports only `DesktopUniversalCustomControl` and calls MessageDialog.Show(string)); it forwards to the dialog in CustomView.MsgDlg.
using System.Windows;

namespace DesktopUniversalCustomControl
{
    public static class MessageDialog
    {
        /// <summary>Shows <paramref name="message"/> with one confirm button.</summary>
        public static MessageBoxResult Show(string message) => CustomView.MsgDlg.MessageDialog.Show(message);
    }
}
