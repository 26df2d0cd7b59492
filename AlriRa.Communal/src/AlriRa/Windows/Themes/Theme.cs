/*
 * Declares five attached properties that store theme values on any DependencyObject: primary,
 * secondary and accent brushes, a Hollowly flag and a CornerRadius. None has a change callback, so
 * they only hold values for styles and templates to read, and plain PropertyMetadata means child
 * elements do not inherit them.
 */
using System.Windows;
using System.Windows.Media;

namespace AlriRa.Windows.Themes
{
    public static class Theme
    {
        #region AttachedProperty PrimaryProperty

        public static Brush GetPrimary(this DependencyObject obj) => (Brush)obj.GetValue(PrimaryProperty);
        public static void SetPrimary(this DependencyObject obj, Brush value) => obj.SetValue(PrimaryProperty, value);

        /// <summary>
        /// The brushes default to null, so GetPrimary, GetSecondary and GetAccent return null until
        /// a value is set.
        /// </summary>
        public static readonly DependencyProperty PrimaryProperty = DependencyProperty.RegisterAttached("Primary", typeof(Brush), typeof(Theme), new PropertyMetadata(null));

        #endregion

        #region AttachedProperty SecondaryProperty

        public static Brush GetSecondary(this DependencyObject obj) => (Brush)obj.GetValue(SecondaryProperty);
        public static void SetSecondary(this DependencyObject obj, Brush value) => obj.SetValue(SecondaryProperty, value);

        public static readonly DependencyProperty SecondaryProperty = DependencyProperty.RegisterAttached("Secondary", typeof(Brush), typeof(Theme), new PropertyMetadata(null));

        #endregion

        #region AttachedProperty AccentProperty

        public static Brush GetAccent(this DependencyObject obj) => (Brush)obj.GetValue(AccentProperty);
        public static void SetAccent(this DependencyObject obj, Brush value) => obj.SetValue(AccentProperty, value);

        public static readonly DependencyProperty AccentProperty = DependencyProperty.RegisterAttached("Accent", typeof(Brush), typeof(Theme), new PropertyMetadata(null));

        #endregion

        #region AttachedProperty HollowlyProperty

        /// <summary>
        /// The cast still works when nothing is set, because the registered default is a boxed
        /// false rather than null.
        /// </summary>
        public static bool GetHollowly(this DependencyObject obj) => (bool)obj.GetValue(HollowlyProperty);
        public static void SetHollowly(this DependencyObject obj, bool value) => obj.SetValue(HollowlyProperty, value);

        public static readonly DependencyProperty HollowlyProperty = DependencyProperty.RegisterAttached("Hollowly", typeof(bool), typeof(Theme), new PropertyMetadata(false));

        #endregion

        #region AttachedProperty CornerRadiusProperty

        public static CornerRadius GetCornerRadius(this DependencyObject obj) => (CornerRadius)obj.GetValue(CornerRadiusProperty);
        public static void SetCornerRadius(this DependencyObject obj, CornerRadius value) => obj.SetValue(CornerRadiusProperty, value);

        /// <summary>
        /// An element with no value set reads a radius of 4 on every corner.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(Theme), new PropertyMetadata(new CornerRadius(4)));

        #endregion
    }
}
