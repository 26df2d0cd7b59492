/*
 * One answer-card option whose selection raises change notification for bindings.
 */
namespace AlriRa.Student.Models.Lessoning {
    /// <summary>
    /// 答题卡的一个选项。
    /// </summary>
    public sealed class OptionEntity : ObservableObject {
        private bool isSelected;

        public string OptionName { get; set; }

        public bool IsSelected {
            get => isSelected;
            set {
                // Setting the current value again raises no notification.
                if (isSelected == value) return;
                isSelected = value;
                OnPropertyChanged();
            }
        }
    }
}
