/*
 * Kinds of list item: line, background fill or image.
 */
namespace AlriRa.Teacher.Windows.Controls
{
    /// <summary>
    /// 拖拽类型
    /// </summary>
    public enum ListBoxItemType
    {
        Line,
        BackgroundFill,
        Image
    }
}
