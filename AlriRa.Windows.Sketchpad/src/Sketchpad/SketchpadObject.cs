using System;
using System.Windows;
using AlriRa.Windows.Sketchpad.Gadgets;

namespace AlriRa.Windows.Sketchpad {
    /// <summary>
    /// Base class for everything the Sketchpad shows. Its size, alignment and z-index are copied
    /// onto the <see cref="SketchpadGadgetItem"/> that hosts it.
    /// </summary>
    public abstract class SketchpadObject : ObservableObject {
        /// <summary>
        /// NaN lets the hosting item size itself to its content.
        /// </summary>
        private double _Width = double.NaN;
        /// <summary>
        /// 获取或设置宽度。
        /// </summary>
        public double Width {
            get { return _Width; }
            set {
                // NaN never equals itself, so two NaNs are compared with Equals.
                if (_Width.Equals(value)) return;
                _Width = value;
                OnPropertyChanged(nameof(Width));
            }
        }

        private double _Height = double.NaN;
        /// <summary>
        /// 获取或设置高度。
        /// </summary>
        public double Height {
            get { return _Height; }
            set {
                if (_Height.Equals(value)) return;
                _Height = value;
                OnPropertyChanged(nameof(Height));
            }
        }

        private int _ZIndex;
        /// <summary>
        /// 获取或设置叠放次序。值大的在上面。
        /// </summary>
        public int ZIndex {
            get { return _ZIndex; }
            set {
                if (_ZIndex == value) return;
                _ZIndex = value;
                OnPropertyChanged(nameof(ZIndex));
            }
        }

        private HorizontalAlignment _HorizontalAlignment = HorizontalAlignment.Stretch;
        /// <summary>
        /// 获取或设置在画板中的水平对齐方式。
        /// </summary>
        public HorizontalAlignment HorizontalAlignment {
            get { return _HorizontalAlignment; }
            set {
                if (_HorizontalAlignment == value) return;
                _HorizontalAlignment = value;
                OnPropertyChanged(nameof(HorizontalAlignment));
            }
        }

        private VerticalAlignment _VerticalAlignment = VerticalAlignment.Stretch;
        /// <summary>
        /// 获取或设置在画板中的垂直对齐方式。
        /// </summary>
        public VerticalAlignment VerticalAlignment {
            get { return _VerticalAlignment; }
            set {
                if (_VerticalAlignment == value) return;
                _VerticalAlignment = value;
                OnPropertyChanged(nameof(VerticalAlignment));
            }
        }

        private Arrange _Arrange = Arrange.Horizontal;
        /// <summary>
        /// 获取或设置同类部件的排列方式。
        /// </summary>
        /// <remarks>
        /// Read by <see cref="Primitives.SketchpadGadgetPanel"/> when it arranges; objects of the
        /// same type are laid out one after another in this direction.
        /// </remarks>
        public Arrange Arrange {
            get { return _Arrange; }
            set {
                if (_Arrange == value) return;
                _Arrange = value;
                OnPropertyChanged(nameof(Arrange));
            }
        }

        /// <summary>
        /// Called by the <paramref name="sketchpad"/> once this object is shown on it: when it is
        /// added to a loaded Sketchpad, or when the Sketchpad holding it is loaded.
        /// </summary>
        /// <param name="sketchpad">显示当前对象的画板。</param>
        public virtual void OnLoaded(Sketchpad sketchpad) {
        }

        /// <summary>
        /// Called by the <paramref name="sketchpad"/> once this object is no longer shown on it:
        /// when it is removed from a loaded Sketchpad, or when the Sketchpad holding it is unloaded.
        /// </summary>
        /// <param name="sketchpad">曾显示当前对象的画板。</param>
        public virtual void OnUnloaded(Sketchpad sketchpad) {
        }

        protected SketchpadObject() {
        }
    }
}
