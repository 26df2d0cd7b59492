/*
 * Immutable sidebar entry whose icon is looked up from R by "主窗口.模块." plus its text.
 */
using AlriRa.Windows;

namespace AlriRa.Student
{
    public sealed class Sidebar
    {

        public int Order { get; }

        public object Icon { get; }

        public string Text { get; }

        public string Anchor { get; }

        public Sidebar(int order, string text, string anchor) => (Order, Icon, Text, Anchor) = (order, R.Get("主窗口.模块." + text), text, anchor);
    }
}
