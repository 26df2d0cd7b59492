/*
 * Declares a draggable sketchpad gadget that starts at a fixed 320 by 180 size, anchored to the
 * top-left corner of its container.
 */
using AlriRa.Communal.Models.Messages;
using AlriRa.Services;
using AlriRa.Teacher.Windows;
using AlriRa.Teacher.Windows.Sketchpad;
using AlriRa.Windows;
using AlriRa.Windows.Sketchpad;
using PInvoke;
using System.Windows;
using System.Windows.Controls;

namespace AlriRa.Teacher.Views.Teaching.Sketchpad
{
    public sealed class CameraGadget : SketchpadGadget
    {
        public CameraGadget()
        {
            this.Width = 320;
            this.Height = 180;
            this.AllowDrag = true;
            // int.MaxValue keeps this gadget above any gadget with a lower ZIndex.
            this.ZIndex = int.MaxValue;
            this.VerticalAlignment = VerticalAlignment.Top;
            this.HorizontalAlignment = HorizontalAlignment.Left;
        }
    }
}
