/*
 * Shows a subject-selection panel, which is visible only when the User.Login.ShowTips AppContext
 * switch is set to true. On load it fetches all grades with their subjects and binds them through
 * Grades. The class-wide Cancel and Sure commands both go to OnExecuted. Cancel hides the panel,
 * and Sure posts the distinct selected subject tag ids, hiding the panel on success or showing the
 * server message in a snackbar on failure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlriRa.Models.LoginRegister;
using AlriRa.Net.Gateways;
using AlriRa.Student.Models.LoginRegister;
using AlriRa.Student.Net.Http;

namespace AlriRa.Student.Windows.Views
{
    /// <summary>
    /// Interaction logic for BlockView.xaml
    /// </summary>
    public sealed partial class BlockView : UserControl, INotifyPropertyChanged
    {
        ReadOnlyCollection<GradeSelected>? grades;
        /// <summary>
        /// The setter is private and goes through SetProperty, so bindings hear of a change only
        /// when the collection reference differs.
        /// </summary>
        public ReadOnlyCollection<GradeSelected>? Grades { get => this.grades; private set => SetProperty(ref this.grades, value); }
        public static readonly RoutedCommand CancelSubjects = new("CancelSubjects", typeof(BlockView));
        public static readonly RoutedCommand SureSubjects = new("SureSubjects", typeof(BlockView));
        public event PropertyChangedEventHandler? PropertyChanged;
        static BlockView()
        {
            // Registered once per class in the static constructor, so every BlockView instance
            // handles both commands through OnExecuted without per-instance bindings.
            CommandManager.RegisterClassCommandBinding(typeof(BlockView), new CommandBinding(CancelSubjects, OnExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(BlockView), new CommandBinding(SureSubjects, OnExecuted));
        }
        public BlockView()
        {
            InitializeComponent();
            DataContext = this;
            this.Visibility = AppContext.TryGetSwitch("User.Login.ShowTips", out var value) && value ? Visibility.Visible : Visibility.Collapsed;
        }
        private void SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            // CallerMemberName supplies the calling property's name, for example "Grades"; an
            // equal value raises nothing.
            if (Equals(field, value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            GetSubjects();
        }
        private void ShowSnackBarMessage(string wrongInfo)
        {
            // Queued through the application dispatcher, so it can be called from any thread; the
            // message is enqueued with a three-second time span.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Snackbar.MessageQueue.Enqueue(wrongInfo, null, null, null, false, true, TimeSpan.FromSeconds(3));
            }));
        }
        private async void GetSubjects()
        {
            var result = await GatewayFactory.GetAsync<ReadOnlyCollection<GradeSelected>>(URLs.Tag.AllSubjects).ConfigureAwait(true);
            // On failure Grades keeps its earlier value, which is null on the first load, and Sure
            // then returns without posting.
            if (result.IsSuccess)
            {
                Grades = result.Data;
            }
        }
        static async void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is BlockView blockView && e.Command is RoutedCommand routedCommand)
            {
                if (routedCommand == CancelSubjects)
                {
                    blockView.Visibility = Visibility.Collapsed;
                }
                else if (routedCommand == SureSubjects)
                {
                    var grades = blockView.Grades;
                    if (grades is null) return;
                    var result = new List<string>();
                    for (int i = 0; i < grades.Count; i++)
                    {
                        if (grades[i].Subjects is not null)
                        {
                            // Subjects are gathered across all grades, and Distinct then sends a
                            // tag id selected under two grades only once, so T1, T2, T1 posts as
                            // T1, T2.
                            result.AddRange(grades[i].Subjects!.Where(x => x.IsSelected).Select(m => m.SubjectTagId!));
                        }
                    }
                    // ConfigureAwait(true) resumes on the UI thread, so Visibility is then set on
                    // that thread.
                    var postResult = await GatewayFactory.PostAsync<object>(URLs.Tag.SetConcernedSubjects, new SelectedSubjectIds(result.Distinct())).ConfigureAwait(true);
                    if (postResult.IsSuccess)
                    {
                        blockView.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        blockView.ShowSnackBarMessage(postResult.Message);
                    }
                }
            }
        }
    }
}
