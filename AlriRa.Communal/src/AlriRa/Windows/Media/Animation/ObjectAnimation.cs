/*
 * An animation whose current value is always its To object, whatever the clock's progress, so that
 * a storyboard can set a property of any type. The static constructor registers To. It also
 * overrides Duration and FillBehavior metadata with coerce callbacks that ignore the assigned
 * value. As a result the value applies at once and stays after the animation completes.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace AlriRa.Windows.Media.Animation
{
	/// <summary>
	/// 表示在两个对象值之间进行动画处理的一种动画。
	/// </summary>
	public sealed class ObjectAnimation : AnimationTimeline
	{
		/// <summary>
		/// These are boxed once so that the metadata default and the coerce callback return the
		/// same object.
		/// </summary>
		private static readonly object ZeroBox;
		private static readonly object HoldEndBox;

		/// <summary>
		/// 表示目标值的依赖属性。
		/// </summary>
		public static readonly DependencyProperty ToProperty;

		/// <summary>
		/// 获取或设置此<see cref="ObjectAnimation"/>的目标值。
		/// </summary>
		public object To
		{
			get => this.GetValue(ToProperty);
			set => this.SetValue(ToProperty, value);
		}

		/// <inheritdoc />
		public override Type TargetPropertyType => typeof(object);

		static ObjectAnimation()
		{
			ZeroBox = new Duration(TimeSpan.Zero);
			HoldEndBox = FillBehavior.HoldEnd;
			ToProperty = DependencyProperty.Register("To", typeof(object), typeof(ObjectAnimation), new(null));
			// The coerce callback returns ZeroBox regardless of baseValue, so a Duration set in
			// XAML or code has no effect.
			DurationProperty
				.OverrideMetadata(
					typeof(ObjectAnimation),
					new(ZeroBox, null, (d, baseValue) => ZeroBox));
			// FillBehavior is likewise forced to HoldEnd, so the To value is kept after the
			// zero-length animation ends.
			FillBehaviorProperty
				.OverrideMetadata(
					typeof(ObjectAnimation),
					new(HoldEndBox, null, (d, baseValue) => HoldEndBox));
		}

		/// <summary>
		/// 初始化“<see cref="ObjectAnimation"/>”类的新实例。
		/// </summary>
		public ObjectAnimation()
		{ }

		/// <summary>
		/// 用指定的目标值初始化“<see cref="ObjectAnimation"/>”类的新实例。
		/// </summary>
		/// <param name="to">目标值。</param>
		public ObjectAnimation(object to) =>
			this.To = to;

		/// <inheritdoc />
		protected override Freezable CreateInstanceCore() =>
			new ObjectAnimation(this.To);

		/// <inheritdoc />
		public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock) =>
			this.To;
	}
}
