/*
 * Runs a live lesson window whose sketchpad gadgets are kept in the Gadgets collection.
 * QueryMaterial opens a material dialog and adds a ChromiumGadget built from the result, and the
 * camera button adds a CameraGadget. The window also supplies a fixed IPreventable reason message.
 */
using AlriRa.Teacher.Models.Teaching;
using AlriRa.Teacher.Views.Teaching.Sketchpad;
using AlriRa.Windows;
using AlriRa.Windows.Sketchpad;
using System;
using System.Collections.ObjectModel;

namespace AlriRa.Teacher.Views.Teaching.Directly
{
    public sealed partial class DirectlyWindow : TeachingWindow, IPreventable
    {
        /// <summary>
        /// 取材料
        /// </summary>
        public Action QueryMaterial { get => OnQueryMaterial; }
        /// <summary>
        /// 已有的小工具集
        /// </summary>
        public ObservableCollection<SketchpadGadget> Gadgets { get; } = new ObservableCollection<SketchpadGadget>();
        /// <summary>
        /// IPreventable
        /// </summary>
        string IPreventable.Reason => "已有授课教室在运行中，请关闭当前教室后重试...";
        /// <summary>
        /// 初始化直播课堂
        /// </summary>
        /// <param name="lessonInfo">课堂信息</param>
        public DirectlyWindow(LessonInfo lessonInfo) : base(lessonInfo) => InitializeComponent();

        #region OnQueryMaterial 取材料
        /// <summary>
        /// 取材料
        /// </summary>
        void OnQueryMaterial()
        {
            // The dialog is given this window, and its return value is what gets wrapped in the
            // new gadget.
            var result = MaterialWindow.ShowDialog(this);
            // A null result adds nothing, so Gadgets only grows when the dialog returns a
            // material.
            if (result != null)
                Gadgets.Add(new ChromiumGadget(result));
        }
        #endregion

        /// <summary>
        /// 摄像头：画板上加一个摄像头部件
        /// </summary>
        void Camera_Click(object sender, System.Windows.RoutedEventArgs e) => Gadgets.Add(new CameraGadget());
    }
}
