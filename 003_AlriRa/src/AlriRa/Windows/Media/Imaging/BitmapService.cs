/*
 * Attached properties that show one chosen frame of a multi-frame bitmap on an Image, an
 * ImageBrush or a Control background. A private SourceCore property is bound to the element itself
 * and mirrors either the attached Source or the element's own image property. When SourceCore
 * changes, the decoder behind the image is found, FrameCount is published and a frame is picked.
 * The picked frame is put on the target property by a zero-length storyboard whose animation
 * returns that frame, so the property's local value is not overwritten. Changes to TargetProperty,
 * SelectedFrame or UseThumbnail rebind or reselect through this same path.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace AlriRa.Windows.Media.Imaging;

/// <summary>
/// 提供一个属性，用于为包含图像的消费形象设置动画。
/// </summary>
public static class BitmapService
{
    #region ZERO_BOX
    /// <summary>
    /// One boxed zero is shared by the metadata defaults and by the SetCurrentValue resets, so no
    /// reset has to box a new int.
    /// </summary>
    private static readonly object ZERO_BOX = 0;
    #endregion
    #region BitmapFrameAnimation
    /// <summary>
    /// 表示一个位图框动画。
    /// </summary>
    private sealed class BitmapFrameAnimation : AnimationTimeline
    {
        /// <summary>
        /// This is the frame or thumbnail the animation yields. It is set once in the constructor
        /// and is not a dependency property, so CreateInstanceCore must pass it on when WPF clones
        /// the timeline.
        /// </summary>
        private readonly BitmapSource toValue;

        /// <summary>
        /// BitmapFrame is assignable to ImageSource, the type of each property that
        /// GetTargetProperty falls back to, so WPF accepts this animation on those properties.
        /// </summary>
        public override Type TargetPropertyType => typeof(BitmapFrame);

        static BitmapFrameAnimation()
        {
            // Gives this type a default Duration of zero. The storyboard then completes at once,
            // and the default HoldEnd fill keeps the frame on the property afterwards.
            DurationProperty.AddOwner(typeof(BitmapFrameAnimation), new PropertyMetadata(new Duration(TimeSpan.Zero)));
        }

        /// <summary>
        /// 初始化 <see cref="BitmapService.BitmapFrameAnimation"/> 类的新实例。
        /// </summary>
        /// <param name="toValue">目标的动画的位图源。</param>
        internal BitmapFrameAnimation(BitmapSource toValue) => this.toValue = toValue;

        /// <summary>
        /// Freezable cloning calls this method, and the copy needs the same toValue because the
        /// property system does not copy the plain field.
        /// </summary>
        protected override Freezable CreateInstanceCore() => new BitmapFrameAnimation(toValue);

        /// <summary>
        /// The origin, destination and clock progress are ignored; the animated value is always the
        /// stored frame.
        /// </summary>
        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock) => toValue;
    }
    #endregion
    #region 依赖属性
    #region Source
    /// <summary>
    /// 源属性的标识符。
    /// </summary>
    public static readonly DependencyProperty SourceProperty = DependencyProperty.RegisterAttached("Source", typeof(ImageSource), typeof(BitmapService), new PropertyMetadata((object?)default, OnSourceChanged));

    /// <summary>
    /// 获取或设置一个多维数据源。
    /// </summary>
    /// <param name="obj">属性值。</param>
    /// <returns></returns>
    public static ImageSource? GetSource(this DependencyObject obj) => (ImageSource?)obj.GetValue(SourceProperty);

    /// <summary>
    /// 获取或设置一个多维数据源。
    /// </summary>
    /// <param name="obj">属性值。</param>
    /// <param name="value">属性值。</param>
    public static void SetSource(this DependencyObject obj, ImageSource? value) => obj.SetValue(SourceProperty, value);
    #endregion
    #region TargetProperty
    /// <summary>
    /// 目标属性的标识符。
    /// </summary>
    public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(BitmapService), new PropertyMetadata((object?)default, OnTargetPropertyChanged));

    /// <summary>
    /// 获取或设置动画的目标属性的名称。
    /// </summary>
    /// <param name="obj">属性值。</param>
    /// <returns></returns>
    public static PropertyPath? GetTargetProperty(this DependencyObject obj)
    {
        var value = obj.GetValue(TargetPropertyProperty);
        // An explicitly set path takes priority. Otherwise the path is inferred from the element
        // type: an Image yields Image.Source, and a Control yields
        // Background.(ImageBrush.ImageSource), which resolves only when the Background is an
        // ImageBrush. Any other type yields null, which turns off frame selection.
        return value is PropertyPath propertyPath ? propertyPath : obj switch
        {
            Image => new PropertyPath(Image.SourceProperty),
            ImageBrush => new PropertyPath(ImageBrush.ImageSourceProperty),
            Control => new PropertyPath("(0).(1)", Control.BackgroundProperty, ImageBrush.ImageSourceProperty),
            _ => default
        };
    }

    /// <summary>
    /// 获取或设置动画的目标属性的名称。
    /// </summary>
    /// <param name="obj">属性值。</param>
    /// <param name="value">属性值。</param>
    public static void SetTargetProperty(this DependencyObject obj, PropertyPath? value) => obj.SetValue(TargetPropertyProperty, value);
    #endregion
    #region SelectedFrame
    /// <summary>
    /// 所选帧的标识符。
    /// </summary>
    public static readonly DependencyProperty SelectedFrameProperty = DependencyProperty.RegisterAttached("SelectedFrame", typeof(int), typeof(BitmapService), new PropertyMetadata(ZERO_BOX, OnSelectedFrameChanged));

    /// <summary>
    /// 获取或设置所选帧的索引。
    /// </summary>
    /// <param name="obj">属性值。</param>
    /// <returns></returns>
    public static int GetSelectedFrame(this DependencyObject obj) => (int)obj.GetValue(SelectedFrameProperty);

    /// <summary>
    /// 获取或设置所选帧的索引。
    /// </summary>
    /// <param name="obj">属性值。</param>
    /// <param name="value">属性值。</param>
    public static void SetSelectedFrame(this DependencyObject obj, int value) => obj.SetValue(SelectedFrameProperty, value);
    #endregion
    #region UseThumbnail
    /// <summary>
    /// 是否显示拇指图像的标识符。
    /// </summary>
    public static readonly DependencyProperty UseThumbnailProperty = DependencyProperty.RegisterAttached("UseThumbnail", typeof(bool), typeof(BitmapService), new PropertyMetadata(false, OnUseThumbnailChanged));

    /// <summary>
    /// 获取或设置当前框架时是否显示拇指图像。
    /// </summary>
    /// <param name="obj">属性值。</param>
    /// <returns></returns>
    public static bool GetUseThumbnail(this DependencyObject obj) => (bool)obj.GetValue(UseThumbnailProperty);

    /// <summary>
    /// 获取或设置当前框架时是否显示拇指图像。
    /// </summary>
    /// <param name="obj">属性值。</param>
    /// <param name="value">属性值。</param>
    public static void SetUseThumbnail(this DependencyObject obj, bool value) => obj.SetValue(UseThumbnailProperty, value);
    #endregion
    #region FrameCount
    /// <summary>
    /// 框架数量的标识符。
    /// </summary>
    private static readonly DependencyPropertyKey FrameCountPropertyKey = DependencyProperty.RegisterAttachedReadOnly("FrameCount", typeof(int), typeof(BitmapService), new PropertyMetadata(ZERO_BOX));

    /// <summary>
    /// 框架数量。
    /// </summary>
    public static readonly DependencyProperty FrameCountProperty = FrameCountPropertyKey.DependencyProperty;

    /// <summary>
    /// 获取当前位图中的框架数。
    /// </summary>
    /// <param name="obj">属性值。</param>
    /// <returns></returns>
    public static int GetFrameCount(this DependencyObject obj) => (int)obj.GetValue(FrameCountProperty);

    /// <summary>
    /// 设置当前位图中的框架数。
    /// </summary>
    /// <param name="obj">属性值。</param>
    /// <param name="value">属性值。</param>
    private static void SetFrameCount(this DependencyObject obj, int value) => obj.SetValue(FrameCountPropertyKey, value);
    #endregion
    #region SourceCore
    /// <summary>
    /// 核心源属性的标识符。
    /// </summary>
    private static readonly DependencyProperty SourceCoreProperty = DependencyProperty.RegisterAttached("SourceCore", typeof(ImageSource), typeof(BitmapService), new PropertyMetadata((object?)default, OnSourceCoreChanged));

    /// <summary>
    /// 获取或设置核心的多维数据源，此属性应该是 BitmapSource 对象或 BitmapFrame 对象，以便实现动画。
    /// </summary>
    /// <param name="obj">属性值。</param>
    /// <returns></returns>
    private static ImageSource? GetSourceCore(this DependencyObject obj) => (ImageSource?)obj.GetValue(SourceCoreProperty);

    /// <summary>
    /// 设置数据源和动画的特性绑定。
    /// </summary>
    /// <param name="d"></param>
    /// <param name="propertyPath">动画目标属性的路径。</param>
    private static void SetBinding(this DependencyObject d, PropertyPath? propertyPath) => BindingOperations.SetBinding(d, SourceCoreProperty, new Binding
    {
        Path = propertyPath is null || GetSource(d) is not null ? new PropertyPath(SourceProperty) : propertyPath,
        Mode = BindingMode.OneWay,
        Source = d
    });
    #endregion
    #region ImageSource FRAME SELECTOR
    /// <summary>
    /// 一个一个 $(T:System.Func`2) 对象，用于在获得 System.Windows.Media.Imaging.BitmapImage 对象的 "_decoder" 特性时获得私有特性。
    /// </summary>
    private static readonly Func<BitmapImage, BitmapDecoder> decoderGetter = typeof(BitmapImage).GetField("_decoder", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.CompileGetter<BitmapImage, BitmapDecoder>();

    /// <summary>
    /// 获取图像源的解码器。
    /// </summary>
    /// <param name="imageSource"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="NotImplementedException"></exception>
    private static BitmapDecoder? GetBitmapDecoder(this ImageSource imageSource) => imageSource is null ? 
        throw new ArgumentNullException(nameof(imageSource)) : 
        imageSource is BitmapFrame bitmapFrame ? bitmapFrame.Decoder : imageSource is BitmapImage bitmapImage ? 
            decoderGetter.Invoke(bitmapImage) : 
            throw new NotImplementedException($"目标属性类型“{imageSource.GetType().FullName}”不是“{typeof(BitmapImage).FullName}”、“{typeof(BitmapFrame).FullName}”或从其派生的类型。");

    /// <summary>
    /// 使用生成该图像的当前图像源选择 BitmapFrame 对象。
    /// </summary>
    /// <param name="d"></param>
    private static void SelectBitmapFrame(this DependencyObject d)
    {
        // Through the binding made by SetBinding, SourceCore already holds either Source or the
        // target property's value. With no binding or no image it is null, and nothing is
        // selected.
        var imageSource = GetSourceCore(d);
        if (imageSource is not null)
        {
            // GetBitmapDecoder returns a BitmapFrame's own Decoder and reads the private decoder
            // of a BitmapImage. It throws NotImplementedException for any other ImageSource type,
            // such as a DrawingImage.
            d.SelectBitmapFrame(imageSource.GetBitmapDecoder());
        }
    }

    /// <summary>
    /// 使用指定的位图解码器选择 BitmapFrame 对象。
    /// </summary>
    /// <param name="d"></param>
    /// <param name="bitmapDecoder">BitmapFrame 对象的位图解码器。</param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="NotImplementedException"></exception>
    private static void SelectBitmapFrame(this DependencyObject d, BitmapDecoder? bitmapDecoder)
    {
        // Without a decoder there is no frame list to choose from, so the element is left as it
        // is.
        if (bitmapDecoder is null)
        {
            return;
        }

        var targetProperty = d.GetTargetProperty();
        // If there is neither an explicit nor an inferred target property, there is nowhere to
        // apply the frame.
        if (targetProperty is null)
        {
            return;
        }

        var bitmapFrames = bitmapDecoder.Frames;
        var selectedFrame = d.GetSelectedFrame();
        // An out-of-range index falls back to the first frame but is not written back. For
        // example, with 3 frames, SelectedFrame 5 or -1 shows frame 0, while the property still
        // reads 5 or -1.
        if (selectedFrame < 0 || selectedFrame >= bitmapFrames.Count)
        {
            selectedFrame = 0;
        }
        var target = bitmapFrames[selectedFrame];

        // When Source is unset, SourceCore mirrors the target property. Once the animation applies
        // the frame, the resulting SourceCore change calls back here with SourceCore already equal
        // to target, and this check keeps a new storyboard from starting each time.
        if (d.GetSource() is not null || d.GetSourceCore() != target)
        {
            // Without Source the binding reads the target property back, so only the frame itself is shown.
            var animation = new BitmapFrameAnimation(d.GetUseThumbnail() && d.GetSource() is not null ? target.Thumbnail : target);
            var storyboard = new Storyboard();
            // SetTarget attaches the element object directly, so the storyboard needs no name
            // scope to find it.
            Storyboard.SetTarget(animation, d);
            Storyboard.SetTargetProperty(animation, targetProperty);
            // The target and path must be attached before Freeze, because a frozen timeline can't
            // be modified.
            animation.Freeze();
            storyboard.Children.Add(animation);
            storyboard.Freeze();
            // Begin uses SnapshotAndReplace by default, so a newer storyboard on the same property
            // replaces the one holding the previous frame.
            storyboard.Begin();
        }
    }
    #endregion
    #region 监视器
    /// <summary>
    /// 当源属性的值更改时调用。此方法由 WPF 系统直接调用。
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // The binding is rebuilt first because SetBinding chooses its path from whether Source is
        // null: setting Source makes SourceCore mirror Source, and clearing it switches SourceCore
        // back to the target property. The explicit selection then covers a rebinding that leaves
        // SourceCore unchanged and so raises no change callback.
        d.SetBinding(d.GetTargetProperty());
        d.SelectBitmapFrame();
    }

    /// <summary>
    /// 当目标属性属性的值更改时调用。此方法由 WPF 系统直接调用。
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void OnTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only an explicit PropertyPath rebinds here; the type-based fallback in GetTargetProperty
        // is not used when the new value is null.
        if (e.NewValue is PropertyPath path)
        {
            d.SetBinding(path);
            d.SelectBitmapFrame();
        }
        else
        {
            // If a binding existed, clearing it returns SourceCore to null. OnSourceCoreChanged
            // then resets SelectedFrame and FrameCount to 0.
            BindingOperations.ClearBinding(d, SourceCoreProperty);
        }
    }

    /// <summary>
    /// 当源属性的值更改时调用。此方法由 WPF 系统直接调用。
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void OnSelectedFrameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // When there is no binding yet, for example when SelectedFrame is set on an Image before
        // Source or TargetProperty, creating the binding is enough. Binding SourceCore raises
        // OnSourceCoreChanged, which selects the frame whenever the bound image is not null.
        if (BindingOperations.GetBinding(d, SourceCoreProperty) is null)
        {
            d.SetBinding(d.GetTargetProperty());
        }
        else
        {
            // With a binding in place, SourceCore is current, so the new index can be applied at
            // once.
            d.SelectBitmapFrame();
        }
    }

    /// <summary>
    /// 当源属性的值更改时调用。此方法由 WPF 系统直接调用。
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void OnUseThumbnailChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => d.SelectBitmapFrame();

    /// <summary>
    /// 当核心源属性的值更改时调用。此方法由 WPF 系统直接调用，并生成将动画分配给属性的代码，该属性必须是应用 <see cref="BitmapService.SourceProperty"/> 特性的依赖项属性。
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void OnSourceCoreChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // The new value is the image seen through the binding, which is either Source or the
        // target property's current value.
        if (e.NewValue is ImageSource imageSource)
        {
            var bitmapDecoder = imageSource.GetBitmapDecoder();
            if (bitmapDecoder is null)
            {
                // ClearValue on the key returns FrameCount to its default of 0.
                d.ClearValue(FrameCountPropertyKey);
            }
            else
            {
                // For example, a decoder with 12 frames gives FrameCount 12, so the valid
                // SelectedFrame values are 0 to 11.
                d.SetFrameCount(bitmapDecoder.Frames.Count);
            }

            // SelectedFrame is reset only when the decoder behind the image changes. A different
            // frame of the same decoder, such as one this service wrote into the target property,
            // keeps the chosen index.
            if (e.OldValue is ImageSource oldImageSource && oldImageSource.GetBitmapDecoder() != bitmapDecoder)
            {
                // SetCurrentValue changes the value without removing a local value or binding on
                // SelectedFrame. The change also runs OnSelectedFrameChanged, which selects a
                // frame through the existing binding.
                d.SetCurrentValue(SelectedFrameProperty, ZERO_BOX);
            }

            // The decoder already found above is passed on rather than looked up again from
            // SourceCore.
            d.SelectBitmapFrame(bitmapDecoder);
        }
        else
        {
            // With no image, the index and the frame count both go back to 0.
            d.SetCurrentValue(SelectedFrameProperty, ZERO_BOX);
            d.ClearValue(FrameCountPropertyKey);
        }
    }
    #endregion
    #endregion
}
