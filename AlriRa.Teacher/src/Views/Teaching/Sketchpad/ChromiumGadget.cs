/*
 * A sketchpad gadget that carries a fixed address. While it is loaded the sketchpad is collapsed,
 * and on unload it is expanded again, each time before the base class handling runs.
 */
using AlriRa.Windows.Sketchpad;

namespace AlriRa.Teacher.Views.Teaching.Sketchpad
{
    /// <summary>
    /// 火花白板谷歌浏览器子窗体
    /// </summary>
    public sealed class ChromiumGadget : SketchpadGadget
    {
        /// <summary>
        /// 初始化<see cref="ChromiumGadget"/>类的新实例
        /// </summary>
        public ChromiumGadget(string address) => Address = address;

        /// <summary>
        /// 获取文件的地址
        /// </summary>
        public string Address { get; }

        public override void OnLoaded(AlriRa.Windows.Sketchpad.Sketchpad sketchpad)
        {
            sketchpad.IsExpanded = false;
            base.OnLoaded(sketchpad);
        }

        public override void OnUnloaded(AlriRa.Windows.Sketchpad.Sketchpad sketchpad)
        {
            sketchpad.IsExpanded = true;
            base.OnUnloaded(sketchpad);
        }
    }
}
