/*
 * Attached properties that show one chosen frame of a multi-frame image on an Image, an
 * ImageBrush, a Control background, or any path given by TargetProperty. The private SourceCore
 * receives the image through a one-way binding, either to Source or, when Source is unset, to the
 * target property itself. When SourceCore changes, its decoder sets FrameCount, and SelectedFrame
 * resets when the decoder differs. The chosen frame is then pushed to the target path by a
 * storyboard that holds a zero-length BitmapFrameAnimation. Changes to Source, TargetProperty,
 * SelectedFrame or UseThumbnail all rerun this selection.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace AlriRa.Windows.Media.Imaging
{
	/// <summary>
	/// 为图像属性提供获取/设置 GIF 文件多个图像的服务。
	/// </summary>
	public static class BitmapService
	{
		/// <summary>
		/// A single boxed zero is shared by the int defaults and by the SetCurrentValue calls.
		/// </summary>
		private static readonly object ZERO_BOX = 0;

		/// <summary>
		/// 表示图像源的依赖属性。
		/// </summary>
		public static readonly DependencyProperty SourceProperty =
			DependencyProperty.RegisterAttached("Source", typeof(ImageSource), typeof(BitmapService), new(null, OnSourceChanged));

		/// <summary>
		/// 表示目标属性的依赖属性。
		/// </summary>
		public static readonly DependencyProperty TargetPropertyProperty =
			DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(BitmapService), new(null, OnTargetPropertyChanged));

		/// <summary>
		/// 表示选择框架的依赖属性。
		/// </summary>
		public static readonly DependencyProperty SelectedFrameProperty =
			DependencyProperty.RegisterAttached("SelectedFrame", typeof(int), typeof(BitmapService), new(ZERO_BOX, OnSelectedFrameChanged));

		/// <summary>
		/// 表示是否使用缩略图的依赖属性。
		/// </summary>
		public static readonly DependencyProperty UseThumbnailProperty =
			DependencyProperty.RegisterAttached("UseThumbnail", typeof(bool), typeof(BitmapService), new(false, OnUseThumbnailChanged));

		/// <summary>
		/// The read-only key stays private, so only SetFrameCount in this class can write
		/// FrameCount.
		/// </summary>
		private static readonly DependencyPropertyKey FrameCountPropertyKey =
			DependencyProperty.RegisterAttachedReadOnly("FrameCount", typeof(int), typeof(BitmapService), new(ZERO_BOX));

		/// <summary>
		/// 表示总帧数的依赖属性。
		/// </summary>
		public static readonly DependencyProperty FrameCountProperty = FrameCountPropertyKey.DependencyProperty;

		/// <summary>
		/// This property is filled only by the binding that SetBinding creates. Its change callback
		/// drives frame counting and selection.
		/// </summary>
		private static readonly DependencyProperty SourceCoreProperty =
			DependencyProperty.RegisterAttached("SourceCore", typeof(ImageSource), typeof(BitmapService), new(null, OnSourceCoreChanged));

		/// <summary>
		/// A delegate over BitmapImage's non-public _decoder field. GetBitmapDecoder uses it for
		/// BitmapImage sources.
		/// </summary>
		private static readonly Func<BitmapImage, BitmapDecoder> decoderGetter = typeof(BitmapImage).GetField("_decoder", BindingFlags.Instance | BindingFlags.NonPublic).CompileGetter<BitmapImage, BitmapDecoder>();

		/// <summary>
		/// 获取图像源。
		/// </summary>
		public static ImageSource GetSource(this DependencyObject obj) => (ImageSource)obj.GetValue(SourceProperty);

		/// <summary>
		/// 设置图像源。
		/// </summary>
		/// <param name="value">图像源。</param>
		public static void SetSource(this DependencyObject obj, ImageSource value) => obj.SetValue(SourceProperty, value);

		/// <summary>
		/// 获取目标属性的路径。
		/// </summary>
		public static PropertyPath GetTargetProperty(this DependencyObject obj)
		{
			// An explicit TargetProperty takes precedence. Otherwise a default path is chosen by
			// element type. The Control path resolves only when Background is an ImageBrush, and
			// any other object gets null, which makes frame selection do nothing.
			object value = obj.GetValue(TargetPropertyProperty);
			if (value is PropertyPath)
			{
				return (PropertyPath)value;
			}
			if (obj is Image)
			{
				return new(Image.SourceProperty);
			}
			if (obj is ImageBrush)
			{
				return new(ImageBrush.ImageSourceProperty);
			}
			if (obj is Control)
			{
				return new("(0).(1)", Control.BackgroundProperty, ImageBrush.ImageSourceProperty);
			}
			return null;
		}

		/// <summary>
		/// 设置目标属性的路径。
		/// </summary>
		/// <param name="value">目标属性的路径。</param>
		public static void SetTargetProperty(this DependencyObject obj, PropertyPath value) => obj.SetValue(TargetPropertyProperty, value);

		/// <summary>
		/// 获取选择框架的索引值。
		/// </summary>
		public static int GetSelectedFrame(this DependencyObject obj) => (int)obj.GetValue(SelectedFrameProperty);

		/// <summary>
		/// 设置选择框架的索引值。
		/// </summary>
		/// <param name="value">选择框架的索引值。</param>
		public static void SetSelectedFrame(this DependencyObject obj, int value) => obj.SetValue(SelectedFrameProperty, value);

		/// <summary>
		/// 获取是否使用缩略图。
		/// </summary>
		public static bool GetUseThumbnail(this DependencyObject obj) => (bool)obj.GetValue(UseThumbnailProperty);

		/// <summary>
		/// 设置是否使用缩略图。
		/// </summary>
		/// <param name="value">是否使用缩略图。</param>
		public static void SetUseThumbnail(this DependencyObject obj, bool value) => obj.SetValue(UseThumbnailProperty, BooleanBoxes.Box(value));

		/// <summary>
		/// 获取总帧数。
		/// </summary>
		public static int GetFrameCount(this DependencyObject obj) => (int)obj.GetValue(FrameCountProperty);

		private static void SetFrameCount(this DependencyObject obj, int value) => obj.SetValue(FrameCountPropertyKey, value);

		/// <summary>
		/// 获取图像源。
		/// </summary>
		private static ImageSource GetSourceCore(this DependencyObject obj) => (ImageSource)obj.GetValue(SourceCoreProperty);

		/// <summary>
		/// 为内部图像源设置“<see cref="BindingMode.OneWay"/>”模式的绑定。
		/// </summary>
		/// <param name="d">目标属性所在的依赖对象。</param>
		/// <param name="propertyPath">目标属性的路径。</param>
		private static void SetBinding(this DependencyObject d, PropertyPath propertyPath) =>
			BindingOperations.SetBinding(d, SourceCoreProperty, 
				new Binding
				{
					Path = propertyPath is null || GetSource(d) is not null ? new PropertyPath(SourceProperty) : propertyPath,
					Mode = BindingMode.OneWay,
					Source = d,
				});

		/// <summary>
		/// 获取图像解码器。
		/// </summary>
		private static BitmapDecoder GetBitmapDecoder(this ImageSource imageSource) => imageSource switch
		{
			null => throw new ArgumentNullException(nameof(imageSource)),
			BitmapFrame frame => frame.Decoder,
			BitmapImage image => decoderGetter(image),
			_ => throw new NotImplementedException($"目标属性类型“{imageSource.GetType().FullName}”不是“{typeof(BitmapImage).FullName}”、“{typeof(BitmapFrame).FullName}”或从其派生的类型。"),
		};

		/// <summary>
		/// Reads the bound image and passes its decoder on. When SourceCore is null, nothing
		/// happens.
		/// </summary>
		private static void SelectBitmapFrame(this DependencyObject d)
		{
			ImageSource value = GetSourceCore(d);
			if (value is not null)
			{
				SelectBitmapFrame(d, GetBitmapDecoder(value));
			}
		}

		private static void SelectBitmapFrame(this DependencyObject d, BitmapDecoder bitmapDecoder)
		{
			if (bitmapDecoder is null)
			{
				return;
			}
			// Without a target path there is nowhere to apply a frame.
			PropertyPath propertyPath = GetTargetProperty(d);
			if (propertyPath is null)
			{
				return;
			}
			ReadOnlyCollection<BitmapFrame> frames = bitmapDecoder.Frames;
			int selectedFrame = GetSelectedFrame(d);
			// An out-of-range index falls back to the first frame. For example, SelectedFrame 5
			// with 3 frames shows frame 0.
			if (selectedFrame < 0 || selectedFrame >= frames.Count)
			{
				selectedFrame = 0;
			}
			BitmapFrame bitmapFrame = frames[selectedFrame];
			// Without Source, SourceCore is bound to the target property, so the animated frame
			// flows back into SourceCore. Comparing against it stops another animation once the
			// chosen frame is already shown.
			if (GetSource(d) is not null || (object)GetSourceCore(d) != bitmapFrame)
			{
				// Without Source, the target supplies the decoder, so it keeps the full frame.
				var animation = new BitmapFrameAnimation(GetUseThumbnail(d) && GetSource(d) is not null ? bitmapFrame.Thumbnail : bitmapFrame);
				// The frame is applied as an animated value on the target path, which takes
				// precedence over the property's local value without replacing it.
				var storyboard = new Storyboard();
				Storyboard.SetTarget(animation, d);
				Storyboard.SetTargetProperty(animation, propertyPath);
				animation.Freeze();
				storyboard.Children.Add(animation);
				storyboard.Freeze();
				storyboard.Begin();
			}
		}

		/// <summary>
		/// 图像属性改变事件。
		/// </summary>
		private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The binding is rebuilt first so that SourceCore follows the new Source, or the
			// target property when Source was cleared, before a frame is selected.
			d.SetBinding(d.GetTargetProperty());
			d.SelectBitmapFrame();
		}

		/// <summary>
		/// 目标属性改变通知事件。
		/// </summary>
		/// <param name="d">调度程序的依赖对象。</param>
		/// <param name="e">属性改变事件的数据。</param>
		private static void OnTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue is PropertyPath)
			{
				d.SetBinding((PropertyPath)e.NewValue);
				d.SelectBitmapFrame();
			}
			else
			{
				// Clearing the binding returns SourceCore to null. If it held an image,
				// OnSourceCoreChanged then resets SelectedFrame and FrameCount.
				BindingOperations.ClearBinding(d, SourceCoreProperty);
			}
		}

		/// <summary>
		/// 选择框架改变通知事件。
		/// </summary>
		/// <param name="d">调度程序的依赖对象。</param>
		/// <param name="e">属性改变事件的数据。</param>
		private static void OnSelectedFrameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// When no binding exists yet, creating it is enough. The value arriving in SourceCore
			// triggers OnSourceCoreChanged, which selects the frame.
			if (BindingOperations.GetBinding(d, SourceCoreProperty) is null)
			{
				d.SetBinding(d.GetTargetProperty());
			}
			else
			{
				d.SelectBitmapFrame();
			}
		}

		/// <summary>
		/// 是否使用缩略图改变通知事件。
		/// </summary>
		/// <param name="d">调度程序的依赖对象。</param>
		/// <param name="e">属性改变事件的数据。</param>
		private static void OnUseThumbnailChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
			d.SelectBitmapFrame();

		/// <summary>
		/// 图像源改变通知事件。
		/// </summary>
		/// <param name="d">调度程序的依赖对象。</param>
		/// <param name="e">属性改变事件的数据。</param>
		private static void OnSourceCoreChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue is ImageSource)
			{
				// GetBitmapDecoder throws for image sources other than BitmapImage or BitmapFrame.
				var decoder = GetBitmapDecoder((ImageSource)e.NewValue);
				if (decoder is not null)
				{
					d.SetFrameCount(decoder.Frames.Count);
				}
				else
				{
					d.ClearValue(FrameCountPropertyKey);
				}
				// The index resets to 0 only when the new image comes from a different decoder.
				// Another frame of the same decoder, such as the animated frame fed back through
				// the binding, keeps the index.
				if (e.OldValue is ImageSource && GetBitmapDecoder((ImageSource)e.OldValue) != decoder)
				{
					d.SetCurrentValue(SelectedFrameProperty, ZERO_BOX);
				}
				d.SelectBitmapFrame(decoder);
			}
			else
			{
				// Once the image is gone, the frame index returns to 0 and FrameCount returns to
				// its default of 0.
				d.SetCurrentValue(SelectedFrameProperty, ZERO_BOX);
				d.ClearValue(FrameCountPropertyKey);
			}
		}

		/// <summary>
		/// Returns its fixed bitmap whatever the clock's progress. The zero default Duration makes
		/// it finish immediately, and the inherited default FillBehavior of HoldEnd keeps the
		/// bitmap applied afterwards.
		/// </summary>
		private sealed class BitmapFrameAnimation : AnimationTimeline
		{
			private readonly BitmapSource toValue;

			public override Type TargetPropertyType => typeof(BitmapFrame);

			static BitmapFrameAnimation() =>
				DurationProperty.AddOwner(typeof(BitmapFrameAnimation), new PropertyMetadata(new Duration(TimeSpan.Zero)));

			internal BitmapFrameAnimation(BitmapSource toValue) =>
				this.toValue = toValue;

			protected override Freezable CreateInstanceCore() => new BitmapFrameAnimation(this.toValue);

			public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock) => this.toValue;
		}
	}
}
