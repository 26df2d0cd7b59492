/*
 * One bindable row of answer statistics: the option label, the students who chose it, and the
 * count, share and right/half-right flags. Each observable setter returns early on an equal value,
 * so PropertyChanged fires only on real changes.
 */
using System;
using System.Collections.ObjectModel;

namespace AlriRa.Teacher.Models.RemoteLive
{
    /// <summary>
    /// 答题统计的一行：一个选项（或多选的一种组合、或“未作答”）及选它的学生
    /// </summary>
    public sealed class AnswerInfo : ObservableObject
    {
        /// <summary>
        /// A plain auto-property without change notification, starting at 18.
        /// </summary>
        public int fontSize { get; set; } = 18;

        public string OptionName { get; set; }

        /// <summary>
        /// Starts as an empty collection rather than null, so a row can be filled by adding
        /// students.
        /// </summary>
        public ObservableCollection<StudentInfo> AnswerStus { get; set; } = new ObservableCollection<StudentInfo>();

        private int selectedCount;
        public int SelectedCount
        {
            get { return selectedCount; }
            set
            {
                if (selectedCount == value) return;
                selectedCount = value;
                OnPropertyChanged(nameof(SelectedCount));
            }
        }

        private double selectedRatio;
        /// <summary>
        /// 选择人数占到课人数的百分比
        /// </summary>
        public double SelectedRatio
        {
            get { return selectedRatio; }
            set
            {
                // Doubles are compared exactly, so any different value, however close, raises a
                // change.
                if (selectedRatio == value) return;
                selectedRatio = value;
                OnPropertyChanged(nameof(SelectedRatio));
            }
        }

        private bool isRight;
        public bool IsRight
        {
            get { return isRight; }
            set
            {
                if (isRight == value) return;
                isRight = value;
                OnPropertyChanged(nameof(IsRight));
            }
        }

        private bool isHalfRight;
        public bool IsHalfRight
        {
            get { return isHalfRight; }
            set
            {
                if (isHalfRight == value) return;
                isHalfRight = value;
                OnPropertyChanged(nameof(IsHalfRight));
            }
        }
    }
}
