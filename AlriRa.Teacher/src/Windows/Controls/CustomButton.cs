/*
 * Defines a RadioButton subclass that carries extra visual settings as dependency properties:
 * corner radius, orientation, an image and a mouse-over image. A style or template can bind to
 * these values. The class only stores them, and any rendering comes from the default style keyed
 * to its own type, which the static constructor sets up.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AlriRa.Teacher.Windows.Controls
{
    /// <summary>
    /// Deriving from RadioButton keeps checked-state and GroupName behavior, so several of these
    /// buttons can act as a mutually exclusive set.
    /// </summary>
    public class CustomButton : RadioButton
    {
        /// <summary>
        /// 边角弧度
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(CustomButton), new PropertyMetadata(default(CornerRadius)));

        /// <summary>
        /// 排列方向
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(CustomButton), new PropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// 自定义图标
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(CustomButton), new PropertyMetadata(null));

        /// <summary>
        /// 鼠标悬停时的图标
        /// </summary>
        public static readonly DependencyProperty MouseOverImageSourceProperty = DependencyProperty.Register("MouseOverImageSource", typeof(ImageSource), typeof(CustomButton), new PropertyMetadata(null));

        static CustomButton()
        {
            // Without this override the control would take the plain RadioButton style. With it,
            // WPF looks up a default style keyed to CustomButton in the theme resources.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomButton), new FrameworkPropertyMetadata(typeof(CustomButton)));
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// Nothing in this class swaps to this image on hover; a template has to read it, and it
        /// stays null until set.
        /// </summary>
        public ImageSource MouseOverImageSource
        {
            get { return (ImageSource)GetValue(MouseOverImageSourceProperty); }
            set { SetValue(MouseOverImageSourceProperty, value); }
        }
    }
}
