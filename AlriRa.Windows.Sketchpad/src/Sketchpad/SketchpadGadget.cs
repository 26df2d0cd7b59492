using System.Windows;

namespace AlriRa.Windows.Sketchpad {
    /// <summary>
    /// Base class for drawing tools that are placed on the Sketchpad.
    /// </summary>
    public abstract class SketchpadGadget : SketchpadObject {
        /// <summary>
        /// Defaults to false, so dragging is off until set.
        /// </summary>
        private bool _AllowDrag;
        /// <summary>
        /// Indicates if the gadget can be dragged/moved once it's drawn on the Sketchpad.
        /// </summary>
        public bool AllowDrag {
            get { return _AllowDrag; }
            set {
                // Skip unchanged assignments so the change notification fires only on a real
                // change.
                if (_AllowDrag == value) return;
                _AllowDrag = value;
                OnPropertyChanged(nameof(AllowDrag));
            }
        }

        protected SketchpadGadget() {
        }
    }
}
