using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

namespace System.Windows;

/// <summary>
/// 提供用于扩展 <see cref="Point"/> 的方法。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class PointExtensions
{
	/// <summary>
	/// 交换当前点的 X 坐标和 Y 坐标。
	/// </summary>
	/// <param name="point">要交换坐标的点。</param>
	/// <returns>当前点的副本，并且已交换 X 坐标和 Y 坐标。</returns>
	public static Point Swap(this Point point) => new(point.Y, point.X);

	/// <summary>
	/// 确定当前点是否在指定大小的矩形中。
	/// </summary>
	/// <param name="point">要测试的点。</param>
	/// <param name="size">包含当前点的矩形大小。</param>
	/// <returns>如果当前点在指定大小的矩形中则返回 true，否则返回 false。</returns>
	public static bool Within(this Point point, Size size) => point.X >= 0 && point.X <= size.Width && point.Y >= 0 && point.Y <= size.Height;

	/// <summary>
	/// 获取当前点相对于原点的对称点。
	/// </summary>
	/// <param name="point">要为其获取相反结果的点。</param>
	/// <returns>与原始点相对应的相反点。</returns>
	public static Point Negate(this Point point) => new(-point.X, -point.Y);

	/// <summary>
	/// 计算目标点与源点之间的距离。
	/// </summary>
	/// <param name="point">源点。</param>
	/// <param name="other">目标点。</param>
	/// <returns>询问点到现有点之间的笛卡尔距离。</returns>
	public static double Distance(this Point point, Point other) => Math.Sqrt(Math.Pow(point.X - other.X, 2) + Math.Pow(point.Y - other.Y, 2));

	/// <summary>
	/// 计算目标点与源点之间的距离的平方。
	/// </summary>
	/// <param name="point">源点。</param>
	/// <param name="other">目标点。</param>
	/// <returns>询问点到现有点之间的笛卡尔距离的平方。</returns>
	public static double DistanceSquared(this Point point, Point other) => Math.Pow(point.X - other.X, 2) + Math.Pow(point.Y - other.Y, 2);

	/// <summary>
	/// 计算目标点与源点之间的角度。
	/// </summary>
	/// <param name="point">源点。</param>
	/// <param name="other">目标点。</param>
	/// <returns>询问点到现有点之间的角度。</returns>
	public static double AngleBetween(this Point point, Point other) => Math.Atan2(point.Y - other.Y, point.X - other.X) * (180 / Math.PI);

	/// <summary>
	/// 将指定点转换为触笔点。
	/// </summary>
	/// <param name="point">要转换的点。</param>
	/// <param name="pressureFactor">压力系数。</param>
	/// <returns>转换后的触笔点。</returns>
	public static StylusPoint ToStylusPoint(this Point point, float pressureFactor = 0.5f) => new(point.X, point.Y, pressureFactor);

	/// <summary>
	/// 将指定点转换为触笔点。
	/// </summary>
	/// <param name="point">要转换的点。</param>
	/// <param name="swap">指示是否在结果当中交换 X 与 Y 坐标。</param>
	/// <param name="pressureFactor">压力系数。</param>
	/// <returns>转换后的触笔点。</returns>
	public static StylusPoint ToStylusPoint(this Point point, bool swap, float pressureFactor = 0.5f) => swap ? new StylusPoint(point.Y, point.X, pressureFactor) : new StylusPoint(point.X, point.Y, pressureFactor);

	/// <summary>
	/// 将当前点转换为 <see cref="System.Drawing.Point"/>。
	/// </summary>
	/// <param name="point">要转换的点。</param>
	/// <returns>转换后的点。</returns>
	public static System.Drawing.Point ToPoint(this Point point) => new((int)point.X, (int)point.Y);
}
