/*
 * Confirmation dialog for lifting restrictions on participants. It works with either a
 * RemotelyViewModel or a TeachingAssistantViewModel as its DataContext, and handles both the same
 * way. The blockBtn toggle picks the list to act on. When checked, it uses blocked students from
 * blockBox or BlockList and passes each to RestoreRoom. When unchecked, it uses muted members from
 * muteBox or MuteList, makes each one SelectedMember, then calls MuteMember("UnMute").
 */
using AlriRa.Teacher.Models.RemoteLive;
using AlriRa.Teacher.ViewModels.RemoteLive;
using System.Windows;
using System.Windows.Input;

namespace AlriRa.Teacher.Views.Teaching.Remotely
{
    /// <summary>
    /// BlockWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BlockWindow : Window
    {
        public BlockWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Closes the window and changes nothing in the view model.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Lets the borderless window be dragged by its grid; DragMove throws when the left button
        /// is no longer pressed, and the empty catch swallows that.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Lifts restrictions only for the entries currently selected in the visible list box.
        /// </summary>
        private void RelieveSelected_Click(object sender, RoutedEventArgs e)
        {
            // RemotelyViewModel is tried first. The assistant view model is used only when the
            // DataContext is not one. If it is neither, the click does nothing.
            var model = DataContext as RemotelyViewModel;
            if (model != null)
            {
                // A null IsChecked matches neither the true nor the false branch, so an
                // indeterminate toggle leaves both lists untouched.
                if (blockBtn.IsChecked == true)
                {
                    if (blockBox.SelectedItems != null)
                    {
                        for (int i = 0; i < blockBox.SelectedItems.Count; i++)
                        {
                            // Selected items that are not StudentInfo are skipped rather than
                            // failing the cast.
                            if (blockBox.SelectedItems[i] is StudentInfo studentInfo)
                            {
                                model.RestoreRoom(studentInfo);
                            }
                        }
                    }

                }
                else if (blockBtn.IsChecked == false)
                {
                    if (muteBox.SelectedItems != null)
                    {
                        for (int i = 0; i < muteBox.SelectedItems.Count; i++)
                        {
                            if (muteBox.SelectedItems[i] is MemberInfo memberInfo)
                            {
                                // MuteMember takes only the action string, so the member must be
                                // made SelectedMember first; doing so inside the loop unmutes each
                                // selected member in turn.
                                model.SelectedMember = memberInfo;
                                model.MuteMember("UnMute");
                            }
                        }
                    }
                }
            }
            else
            {
                // Same two branches as above, run against the assistant view model.
                var model1 = DataContext as TeachingAssistantViewModel;

                if (model1 != null)
                {
                    if (blockBtn.IsChecked == true)
                    {
                        if (blockBox.SelectedItems != null)
                        {
                            for (int i = 0; i < blockBox.SelectedItems.Count; i++)
                            {
                                if (blockBox.SelectedItems[i] is StudentInfo studentInfo)
                                {
                                    model1.RestoreRoom(studentInfo);
                                }
                            }
                        }

                    }
                    else if (blockBtn.IsChecked == false)
                    {
                        if (muteBox.SelectedItems != null)
                        {
                            for (int i = 0; i < muteBox.SelectedItems.Count; i++)
                            {
                                if (muteBox.SelectedItems[i] is MemberInfo memberInfo)
                                {
                                    model1.SelectedMember = memberInfo;
                                    model1.MuteMember("UnMute");
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Lifts restrictions for every entry in the view model's list, ignoring the list box
        /// selection.
        /// </summary>
        private void RelieveAll_Click(object sender, RoutedEventArgs e)
        {
            var model = DataContext as RemotelyViewModel;
            if (model != null)
            {
                if (blockBtn.IsChecked == true)
                {

                    // Null entries are skipped. BlockList is not cleared here, unlike MuteList
                    // below.
                    foreach (var item in model.BlockList)
                    {
                        if (item != null)
                            model.RestoreRoom(item);
                    }
                }
                else if (blockBtn.IsChecked == false)
                {
                    foreach (var item in model.MuteList)
                    {
                        if (item != null)
                        {
                            model.SelectedMember = item;
                            model.MuteMember("UnMute");
                        }
                    }
                    // The mute list is emptied only after the loop, once every member in it has
                    // been sent the unmute action.
                    model.MuteList.Clear();
                }
            }
            else
            {
                var model1 = DataContext as TeachingAssistantViewModel;
                if (model1 != null)
                {
                    if (blockBtn.IsChecked == true)
                    {

                        foreach (var item in model1.BlockList)
                        {
                            if (item != null)
                                model1.RestoreRoom(item);
                        }
                    }
                    else if (blockBtn.IsChecked == false)
                    {
                        foreach (var item in model1.MuteList)
                        {
                            if (item != null)
                            {
                                model1.SelectedMember = item;
                                model1.MuteMember("UnMute");
                            }
                        }
                        model1.MuteList.Clear();
                    }
                }
            }
        }
    }
}
