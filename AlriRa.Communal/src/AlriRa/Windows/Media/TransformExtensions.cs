/*
 * Copies a Transform by building a new instance of the same kind from its property values, and
 * recurses into TransformGroup children; a type not listed here, or null, gives null.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace AlriRa.Windows.Media
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class TransformExtensions
    {
        public static Transform DeepClone(this Transform value)
        {
            Transform transform;
            // Only the constructor values are copied, so anything else set on the source, such as
            // animations, is not carried over.
            if (value is SkewTransform skewTransform)
                transform = new SkewTransform(skewTransform.AngleX, skewTransform.AngleY, skewTransform.CenterX, skewTransform.CenterY);
            else if (value is ScaleTransform scaleTransform)
                transform = new ScaleTransform(scaleTransform.ScaleX, scaleTransform.ScaleY, scaleTransform.CenterX, scaleTransform.CenterY);
            else if (value is RotateTransform rotateTransform)
                transform = new RotateTransform(rotateTransform.Angle, rotateTransform.CenterX, rotateTransform.CenterY);
            else if (value is TranslateTransform translateTransform)
                transform = new TranslateTransform(translateTransform.X, translateTransform.Y);
            else if (value is MatrixTransform matrixTransform)
                transform = new MatrixTransform(matrixTransform.Matrix);
            else if (value is TransformGroup transformGroup)
                transform = DeepClone(transformGroup);
            else
                transform = null;
            return transform;
        }

        /// <summary>
        /// A TransformGroup argument picks this overload over the Transform one, while each child,
        /// typed as Transform, goes back through the Transform overload, so nested groups are
        /// cloned to any depth.
        /// </summary>
        public static TransformGroup DeepClone(this TransformGroup value)
        {
            if (value is not null)
            {
                TransformGroup source = value;
                TransformGroup target = new TransformGroup();
                foreach (Transform child in source.Children)
                    target.Children.Add(DeepClone(child));
                return target;
            }
            return null;
        }
    }
}
