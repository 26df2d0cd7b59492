/*
 * A grade's list of subjects, each a selectable item whose IsSelected raises PropertyChanged so a
 * check box bound to it updates.
 */
using System.Collections.Generic;

namespace AlriRa.Student.Models.LoginRegister {
    /// <summary>
    /// 一个年级及其可关注的学科。
    /// </summary>
    public sealed class GradeSelected {
        public List<SubjectSelected> Subjects { get; set; }
    }

    /// <summary>
    /// 可关注的学科；IsSelected 绑定到选择框。
    /// </summary>
    public sealed class SubjectSelected : ObservableObject {
        private bool isSelected;

        public bool IsSelected {
            get => isSelected;
            set {
                // Assigning the same value returns early, so no notification is raised.
                if (isSelected == value) return;
                isSelected = value;
                OnPropertyChanged();
            }
        }

        public string SubjectTagId { get; set; }

        public string SubjectName { get; set; }
    }
}
