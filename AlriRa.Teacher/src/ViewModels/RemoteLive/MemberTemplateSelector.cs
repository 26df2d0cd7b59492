/*
 * Picks a list item's template by role: a MemberInfo with IsTeacher true gets TeacherTemplate, and
 * every other item gets StudentTemplate.
 */
using AlriRa.Teacher.Models.RemoteLive;
using System.Windows;
using System.Windows.Controls;

namespace AlriRa.Teacher.ViewModels.RemoteLive
{
    /// <summary>
    /// 列表的动态模板选择器
    /// </summary>
    public class MemberTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// A template property left unset makes SelectTemplate return null for that case.
        /// </summary>
        public DataTemplate TeacherTemplate { get; set; }
        public DataTemplate StudentTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is MemberInfo member)
            {
                if (!member.IsTeacher)
                {
                    return StudentTemplate;
                }
                else
                {
                    return TeacherTemplate;
                }
            }
            // Items that are not MemberInfo, including null, fall back to StudentTemplate.
            return StudentTemplate;
        }
    }
}
