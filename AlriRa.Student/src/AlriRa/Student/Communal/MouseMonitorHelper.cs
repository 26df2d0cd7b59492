/*
 * Reports whether the cursor moved between one call and the next.
 */
using System.Drawing;

namespace AlriRa.Student.Communal
{
    /// <summary>
    /// 监听鼠标是否移动，供直播窗口在鼠标静止时隐藏工具栏。
    /// </summary>
    public static class MouseMonitorHelper
    {
        private static Point last = System.Windows.Forms.Cursor.Position;

        /// <summary>
        /// 连续检查到鼠标未移动的次数。
        /// </summary>
        public static int CheckCount { get; set; }

        /// <summary>
        /// 鼠标自上次检查以来是否移动过。
        /// </summary>
        public static bool HaveUsedTo()
        {
            var position = System.Windows.Forms.Cursor.Position;
            var moved = position != last;
            // Storing the position makes each call compare with the previous one, so a second call
            // with no movement returns false.
            last = position;
            return moved;
        }
    }
}
