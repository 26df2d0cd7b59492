using AlriRa.Teacher.Models.Messages;
using System.Windows;
using System.Windows.Controls;

namespace AlriRa.Teacher.ViewModels.Messages
{
    /// <summary>
    /// 消息模板选择器
    /// </summary>
    public class MessageTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// 默认模板
        /// </summary>
        public DataTemplate DefaultTemplate { get; set; }

        /// <summary>
        /// 空消息模板
        /// </summary>
        public DataTemplate NullTemplate { get; set; }

        /// <summary>
        /// 选择模板
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            //如果预定义模板不为空
            if (container is ContentPresenter presenter && presenter.ContentTemplate != null)
            {
                //相等说明不用运行后续逻辑
                if (presenter.ContentTemplate.Equals(DefaultTemplate) || presenter.ContentTemplate.Equals(NullTemplate))
                {
                    // A slot already showing one of the two templates keeps it, so the template is
                    // not swapped when the same slot is reused for another item.
                    return presenter.ContentTemplate;
                }
            }

            if (item is MessageInfoModel model)
            {
                // Placeholder messages get the blank template; all others get the default one.
                return model.IsNullMessage ? NullTemplate : DefaultTemplate;
            }
            else
            {
                // Anything that is not a message model, including a null item, falls back to the
                // default template.
                return DefaultTemplate;
            }
        }
    }
}
