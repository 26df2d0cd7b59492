using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace System.Windows.Media;

/// <summary>
/// 表示一个可用于呈现指向效果的笔刷。
/// </summary>
[MarkupExtensionReturnType(typeof(Brush))]
public sealed class RevealBorderBrush : MarkupExtension
{
	/// <summary>
	/// 内部实体。
	/// </summary>
	private sealed class Entity(IInputElement relativeTo, RadialGradientBrush brush)
	{
		#region 刷新
		/// <summary>
		/// 刷新当前内容。
		/// </summary>
		/// <param name="e">鼠标事件参数。</param>
		public void Refresh(MouseEventArgs e) => brush.Center = brush.GradientOrigin = e.GetPosition(relativeTo);
		#endregion
	}

	#region 构造函数
	/// <summary>
	/// 初始化 <see cref="RevealBorderBrush"/> 类的新实例。
	/// </summary>
	public RevealBorderBrush()
	{
		// Defaults are a white glow with a 128-unit radius, no transform and full opacity.
		RadiusX = 128;
		RadiusY = 128;
		Opacity = 1;
		FallbackColor = Color = Media.Colors.White;
		Transform = RelativeTransform = Media.Transform.Identity;
	}
	#endregion

	#region 属性
	/// <summary>
	/// 获取或设置 <see cref="Color"/> 沿着笔刷的 X 轴的半径。
	/// </summary>
	public double RadiusX { get; set; }
	/// <summary>
	/// 获取或设置 <see cref="Color"/> 沿着笔刷的 Y 轴的半径。
	/// </summary>
	public double RadiusY { get; set; }
	/// <summary>
	/// 获取或设置此笔刷的透明度。
	/// </summary>
	public double Opacity { get; set; }
	/// <summary>
	/// 获取或设置鼠标贴近控件边缘时的颜色。
	/// </summary>
	public Color Color { get; set; }
	/// <summary>
	/// 获取或设置不支持扩展标记时使用的颜色。
	/// </summary>
	public Color FallbackColor { get; set; }
	/// <summary>
	/// 获取或设置相应的笔刷的修改变换。
	/// </summary>
	public Transform Transform { get; set; }
	/// <summary>
	/// 获取或设置与笔刷有关的绘图边框的坐标的变换。
	/// </summary>
	public Transform RelativeTransform { get; set; }
	#endregion

	#region 字段
	/// <summary>
	/// 内部实体列表。
	/// </summary>
	private readonly List<Entity> entities = [];
	#endregion

	#region 重写函数
	/// <summary>
	/// 返回要应用于此标记扩展的设置的对象。
	/// </summary>
	/// <param name="serviceProvider">可为标记扩展提供服务的对象。</param>
	/// <returns>要应用于目标属性的对象。</returns>
	public override object ProvideValue(IServiceProvider serviceProvider)
	{
		// Inside a template, returning the extension itself defers ProvideValue until the template
		// is applied to a real element.
		if (serviceProvider.IsInTemplate())
		{
			return this;
		}

		// 获取声明的当前对象。
		if (serviceProvider.GetService<IProvideValueTarget>() is IProvideValueTarget target)
		{
			// Design mode, a non-FrameworkElement target, or an element not yet in a Window falls
			// through to the solid fallback brush.
			if (target.TargetObject is FrameworkElement fe)
			{
				if (!fe.IsInDesignMode())
				{
					// 获取 Window 窗体，便于绑定鼠标事件。
					if (Window.GetWindow(fe) is Window w)
					{
						// The centre starts far outside the element, so no glow shows before the
						// first mouse move.
						Point p = new(double.MaxValue, double.MaxValue);
						// Absolute mapping puts Center and the radii in the element's own units,
						// matching e.GetPosition(fe) in Refresh.
						RadialGradientBrush brush = new(Color, Colors.Transparent) { Center = p, RadiusX = RadiusX, RadiusY = RadiusY, Opacity = Opacity, Transform = Transform, GradientOrigin = p, RelativeTransform = RelativeTransform, MappingMode = BrushMappingMode.Absolute };

						// 绑定鼠标事件。
						Mouse.AddPreviewMouseMoveHandler(w, Window_PreviewMouseMove);

						// 记录当前调用。
						Entity entity = new(fe, brush);
						entities.Add(entity);
						fe.Unloaded += (_, _) => { if (entities.Remove(entity)) Mouse.RemovePreviewMouseMoveHandler(w, Window_PreviewMouseMove); };
						fe.Loaded += (_, _) => { if (!entities.Contains(entity)) { entities.Add(entity); Mouse.AddPreviewMouseMoveHandler(w, Window_PreviewMouseMove); } };

						// 返回该笔刷。
						return brush;
					}
				}
			}
		}

		// 返回单色笔刷。
		return new SolidColorBrush(FallbackColor);
	}
	#endregion

	#region 鼠标监控
	/// <summary>
	/// 根据鼠标位置刷新笔刷。
	/// </summary>
	/// <param name="sender">产生此事件的对象。</param>
	/// <param name="e">鼠标事件参数。</param>
	private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
	{
		// One extension instance can serve several elements; every recorded brush follows the
		// pointer in its own element's coordinates.
		foreach (var entity in entities)
		{
			entity.Refresh(e);
		}
	}
	#endregion
}
