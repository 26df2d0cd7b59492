/*
 * Lets a member list mute a member's audio or block their chat messages through two routed
 * commands. The static constructor binds both commands at class level, so every instance handles
 * them without bindings in XAML. Each command's parameter is turned into a string and passed to
 * the matching RemotelyViewModel method on the view's DataContext.
 */
using AlriRa.Teacher.ViewModels.RemoteLive;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    /// <summary>
    /// LiveControlView.xaml 的交互逻辑
    /// </summary>
    public partial class LiveControlView : UserControl
    {
        /// <summary>
        /// Raised from the markup with the member's identifier as CommandParameter.
        /// </summary>
        public static readonly RoutedCommand MuteRouted = new RoutedCommand("MuteRouted", typeof(LiveControlView));
        public static readonly RoutedCommand MsgMuteRouted = new RoutedCommand("MsgMuteRouted", typeof(LiveControlView));
        static LiveControlView()
        {
            // Registered once per type, and both bindings share the same execute and can-execute
            // handlers.
            CommandManager.RegisterClassCommandBinding(typeof(LiveControlView),
                new CommandBinding(MuteRouted, OnExecuted, CanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(LiveControlView),
               new CommandBinding(MsgMuteRouted, OnExecuted, CanExecute));
        }

        private static void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Picks the action by comparing the command instance; e.Parameter.ToString() needs a
            // non-null parameter, and nothing happens unless DataContext is a RemotelyViewModel.
            if (e.Command == MuteRouted)
            {
                if (sender is LiveControlView view)
                {
                    if (view.DataContext is RemotelyViewModel vm)
                    {
                        vm.MuteMember(e.Parameter.ToString());
                    }
                }
            }
            else if (e.Command == MsgMuteRouted)
            {
                //设置/取消当前成员禁言屏蔽功能
                if (sender is LiveControlView view)
                {
                    if (view.DataContext is RemotelyViewModel vm)
                    {
                        vm.MuteMsgMember(e.Parameter.ToString());
                    }
                }
            }
        }

        private static void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both commands are always enabled, so their buttons are never greyed out by the
            // command system.
            e.CanExecute = true;
        }

        public LiveControlView()
        {
            InitializeComponent();
        }
    }
}
