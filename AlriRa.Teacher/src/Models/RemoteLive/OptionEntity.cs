/*
 * An answer-card option whose IsSelected notifies bindings, plus a factory that builds the first
 * options by letter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlriRa.Teacher.Models.RemoteLive
{
    /// <summary>
    /// 答题卡的一个选项（A 至 F）
    /// </summary>
    public sealed class OptionEntity : ObservableObject
    {
        public string Name { get; set; }

        private bool isSelected;
        /// <summary>
        /// 是否为正确答案
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// 前 <paramref name="count"/> 个选项
        /// </summary>
        public static IEnumerable<OptionEntity> Take(int count)
        {
            // Take(2) yields A and B, both unselected. Counts above 6 stop at F, and zero or
            // negative yields none. The sequence is lazy, so each enumeration builds new objects.
            return "ABCDEF".Take(count).Select(c => new OptionEntity { Name = c.ToString() });
        }
    }
}
