/*
 * Drives the answer card window for a classroom question. The constructor builds the selectable
 * options from an AnswerInfo and starts a one-second countdown from its answer time. The selected
 * option names are sent as an AnswerDetail through the live messenger. The window closes after a
 * successful send, or with no submit when the countdown reaches 00:00. Only the tick handler
 * changes the countdown state in minutes and seconds after setup.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using AlriRa.Student.Models.Lessoning;
using AlriRa.Student.Views.Lessoning;
using AlriRa.Windows.Controls;
using AlriRa.Windows.Input;
using Newtonsoft.Json;

namespace AlriRa.Student.ViewModels.Lessoning
{
    public class AnswerCardViewModel : ComponentModel.ViewModelBase
    {
        /// <summary>
        /// These are choice labels in order. A choice question shows the first optionCount of them,
        /// so it can show at most eight.
        /// </summary>
        private readonly string[] ChoiceOptions = {"A", "B", "C", "D", "E", "F", "G", "H"};
        private readonly string[] JudgeOptions = {"对", "错"};
        private ObservableCollection<OptionEntity> options = new ObservableCollection<OptionEntity>();
        private int minutes;
        private int seconds;
        private int TotalSeconds;
        private DispatcherTimer AnswerTimer;
        private AnswerCardWindow View;
        private string residueTime;
        private string questionType;
        private int type;

        /// <summary>
        /// The order matters because InitData sets TotalSeconds before InitTimer splits it into
        /// minutes and seconds.
        /// </summary>
        public AnswerCardViewModel(AnswerInfo info, AnswerCardWindow view)
        {
            SubmitCommand = new RelayCommand(Submit);
            View = view;
            InitData(info);
            InitTimer();
        }

        public ObservableCollection<OptionEntity> Options
        {
            get => options;
            private set
            {
                if (Equals(Options, value)) return;
                options = value;
                OnPropertyChanged(nameof(Options));
            }
        }

        public string ResidueTime
        {
            get => residueTime;
            set
            {
                if (string.Equals(residueTime, value, StringComparison.Ordinal)) return;
                residueTime = value;
                OnPropertyChanged(nameof(ResidueTime));
            }
        }

        public string QuestionType
        {
            get => questionType;
            set
            {
                if (string.Equals(questionType, value, StringComparison.Ordinal)) return;
                questionType = value;
                OnPropertyChanged(nameof(QuestionType));
            }
        }

        public int Type
        {
            get => type;
            set
            {
                if (type == value) return;
                type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        public RelayCommand SubmitCommand { get; }

        private void InitData(AnswerInfo info)
        {
            // With no info, no options are added and TotalSeconds stays 0, so the first tick
            // closes the window.
            if (info == null) return;
            TotalSeconds = info.answerTime;
            Type = info.questionType;
            // Type 0 gets the two judge labels, and types 1 (single) and 2 (multiple) get lettered
            // choices. Any other value leaves Options empty and QuestionType unset.
            switch (info.questionType)
            {
                case 0:
                {
                    for (var index = 0; index < JudgeOptions.Length; index++)
                    {
                        var option = new OptionEntity {OptionName = JudgeOptions[index]};
                        Options.Add(option);
                    }

                    QuestionType = "判断题";
                    break;
                }
                case 1:
                case 2:
                {
                    // Take clamps the count: optionCount 4 gives A to D, 10 still gives all eight,
                    // and zero or less gives none.
                    var optionNames = ChoiceOptions.Take(info.optionCount).ToArray();
                    for (var index = 0; index < optionNames.Length; index++)
                    {
                        var option = new OptionEntity {OptionName = optionNames[index]};
                        Options.Add(option);
                    }

                    QuestionType = info.questionType == 1 ? "单选题" : "多选题";
                    break;
                }
            }
        }

        private async void Submit()
        {
            // The query is deferred, so Any and Select each run it again and read IsSelected anew.
            var select = from x in Options where x.IsSelected select x;
            // Nothing is sent and the window stays open until at least one option is selected.
            if (!select.Any())
            {
                Toast.Show("未选择答案", 2048);
                return;
            }
            var modify = select.Select(m => m.OptionName).ToArray();
            var info = new AnswerDetail
            {
                SelectedAnswers = modify, UserId = DataManager.Instance.userId, UserName = DataManager.Instance.userName
            };
            // ConfigureAwait(true) resumes on the captured context, so View.Close runs back on the
            // UI thread.
            await Live.Messenger.LiveMessenger
                .SendCommandAsync(Live.Messenger.OpCode.Trtc_S_Question_Submit, info.Stringify(Formatting.None))
                .ConfigureAwait(true);
            View.Close();
        }

        private void InitTimer()
        {
            // For example, 125 seconds gives minutes 2 and seconds 5, shown as "02:05". D2 pads to
            // two digits but does not cut longer minute counts.
            minutes = TotalSeconds / 60;
            seconds = TotalSeconds % 60;
            ResidueTime = $"{minutes:D2}:{seconds:D2}";
            StartTimer();
        }

        private void StartTimer()
        {
            // The null check keeps a repeated call from attaching a second Tick handler. StopTimer
            // resets the timer to null.
            if (AnswerTimer == null)
            {
                AnswerTimer = new DispatcherTimer();
                AnswerTimer.Interval = TimeSpan.FromSeconds(1);
                AnswerTimer.Tick += AnswerTimer_Tick;
                AnswerTimer.Start();
            }
        }

        private void AnswerTimer_Tick(object sender, EventArgs e)
        {
            // This borrows a minute, so a display of 02:00 becomes 01:59 on the next tick. At
            // 00:00 the timer stops and the window closes without submitting.
            if (seconds == 0)
            {
                if (minutes > 0)
                {
                    minutes--;
                    seconds = 59;
                }
                else
                {
                    ResidueTime = "00:00";
                    StopTimer();
                    View?.Close();
                }
            }
            else
            {
                seconds--;
            }

            // This runs on every path. After expiry it writes "00:00" again, which the setter's
            // equality check ignores.
            ResidueTime = $"{minutes:D2}:{seconds:D2}";
        }

        private void StopTimer()
        {
            if (AnswerTimer != null)
            {
                AnswerTimer.Stop();
                AnswerTimer.Tick -= AnswerTimer_Tick;
                AnswerTimer = null;
            }
        }
    }
}
