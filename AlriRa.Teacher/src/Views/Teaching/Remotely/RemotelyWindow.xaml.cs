/*
 * Window for a remote teaching lesson. It takes a LessonInfo through the TeachingWindow base. On
 * load it passes itself and that lesson to a RemotelyViewModel. When the window is closing, that
 * view model decides whether the close goes ahead.
 */
using AlriRa.Teacher.Models.Teaching;
using AlriRa.Teacher.ViewModels.RemoteLive;
using AlriRa.Windows;
using AlriRa.Windows.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    public sealed partial class RemotelyWindow : TeachingWindow, IPreventable
    {
        /// <summary>
        /// The message returned through IPreventable, saying a teaching classroom is already
        /// running and must be closed before retrying.
        /// </summary>
        string IPreventable.Reason => "已有授课教室在运行中，请关闭当前教室后重试...";

        public RemotelyWindow(LessonInfo lessonInfo) : base(lessonInfo)
        {
            InitializeComponent();

            Loaded += (sender, e) =>
            {
                if (DataContext is RemotelyViewModel vm)
                    vm.Loaded(this, LessonInfo);
            };
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (DataContext is RemotelyViewModel vm)
            {
                // When CloseWindow returns false the close is cancelled. With a RemotelyViewModel
                // present, base OnClosing is never called, even if the close proceeds.
                if (e != null)
                    e.Cancel = !vm.CloseWindow();
                return;
            }
            base.OnClosing(e);
        }
    }
}
