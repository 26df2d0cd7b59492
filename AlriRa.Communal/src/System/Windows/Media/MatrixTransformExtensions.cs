using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace System.Windows.Media;

/// <summary>
/// 提供用于扩展 <see cref="MatrixTransform"/> 的方法。
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public static class MatrixTransformExtensions
{
	/// <summary>
	/// 将当前变换重置为单位变换。
	/// </summary>
	/// <param name="transform">要操作的对象。</param>
	/// <returns>与当前变换相同，并重置了变换属性值的此变换。</returns>
	public static MatrixTransform SetIdentity(this MatrixTransform transform)
	{
		// Setting Matrix raises the change so rendering updates, and returning the transform lets
		// calls be chained.
		transform.Matrix = Matrix.Identity;
		return transform;
	}

	/// <summary>
	/// 以原始坐标系中的点 (0,0) 为中心按指定角度旋转当前 <see cref="MatrixTransform"/>。
	/// </summary>
	/// <param name="transform">要操作的对象。</param>
	/// <param name="angle">当前矩阵按顺时针方式旋转的度数。</param>
	/// <returns>与当前矩阵相同，并按指定角度旋转的此变换。</returns>
	public static MatrixTransform Rotate(this MatrixTransform transform, double angle)
	{
		// Matrix is a struct, so the getter yields a copy; changes reach the transform only when
		// it is assigned back.
		Matrix matrix = transform.Matrix;
		// Rotation is appended: in y-down coordinates Rotate(90) maps (1,0) to (0,1), which turns
		// clockwise on screen.
		matrix.Rotate(angle);
		transform.Matrix = matrix;
		return transform;
	}

	/// <summary>
	/// 以指定的中心点为中心（指定为原始坐标系中的点）按指定的角度旋转当前 <see cref="MatrixTransform"/>。 
	/// </summary>
	/// <param name="transform">要操作的对象。</param>
	/// <param name="angle">当前矩阵按顺时针方式旋转的度数。</param>
	/// <param name="centerX">旋转中心点的 X 坐标。</param>
	/// <param name="centerY">旋转中心点的 Y 坐标。</param>
	/// <returns>与当前变换相同，并按指定角度旋转的此变换。</returns>
	public static MatrixTransform RotateAt(this MatrixTransform transform, double angle, double centerX, double centerY)
	{
		Matrix matrix = transform.Matrix;
		matrix.RotateAt(angle, centerX, centerY);
		transform.Matrix = matrix;
		return transform;
	}

	/// <summary>
	/// 按指定的比例因子缩放当前 <see cref="MatrixTransform"/>。
	/// </summary>
	/// <param name="transform">要操作的对象。</param>
	/// <param name="scale">用于缩放当前矩阵的比例因子。</param>
	/// <returns>与当前变换相同，并通过指定缩放比例缩放的此变换。</returns>
	public static MatrixTransform Scale(this MatrixTransform transform, double scale)
	{
		Matrix matrix = transform.Matrix;
		// Both axes get the same factor, and existing offsets are scaled too: after
		// Translate(10,0), Scale(2) gives OffsetX 20.
		matrix.Scale(scale, scale);
		transform.Matrix = matrix;
		return transform;
	}

	/// <summary>
	/// 按指定的比例因子（按 X 轴和 Y 轴）缩放当前 <see cref="MatrixTransform"/>。
	/// </summary>
	/// <param name="transform">要操作的对象。</param>
	/// <param name="scaleX">用于缩放 X 轴上的矩阵的比例因子。</param>
	/// <param name="scaleY">用于缩放 Y 轴上的矩阵的比例因子。</param>
	/// <returns>与此 <see cref="MatrixTransform"/> 相同并通过指定缩放比例缩放的 <see cref="MatrixTransform"/>。</returns>
	public static MatrixTransform Scale(this MatrixTransform transform, double scaleX, double scaleY)
	{
		Matrix matrix = transform.Matrix;
		matrix.Scale(scaleX, scaleY);
		transform.Matrix = matrix;
		return transform;
	}

	/// <summary>
	/// 按指定的系数相对于指定的坐标系中的点缩放当前 <see cref="MatrixTransform"/>。
	/// </summary>
	/// <param name="transform">要操作的对象。</param>
	/// <param name="scaleX">相应矩阵沿其 X 轴缩放的系数。</param>
	/// <param name="scaleY">相应矩阵沿其 Y 轴缩放的系数。</param>
	/// <param name="centerX">相应矩阵相对于其缩放的中心点的 X 坐标。</param>
	/// <param name="centerY">相应矩阵相对于其缩放的中心点的 Y 坐标。</param>
	/// <returns>与当前变换相同，并通过指定缩放比例相对于指定中心点缩放的此变换。</returns>
	public static MatrixTransform ScaleAt(this MatrixTransform transform, double scaleX, double scaleY, double centerX, double centerY)
	{
		Matrix matrix = transform.Matrix;
		// The centre stays fixed: on an identity, ScaleAt(2,2,5,5) maps (5,5) to itself and (6,5)
		// to (7,5).
		matrix.ScaleAt(scaleX, scaleY, centerX, centerY);
		transform.Matrix = matrix;
		return transform;
	}

	/// <summary>
	/// 按指定的角度倾斜当前 <see cref="MatrixTransform"/>。
	/// </summary>
	/// <param name="transform">要操作的对象。</param>
	/// <param name="skew">用于倾斜当前矩阵的逆时针旋转量。</param>
	/// <returns>与此 <see cref="MatrixTransform"/> 相同并按指定角度倾斜的 <see cref="MatrixTransform"/>。</returns>
	public static MatrixTransform Skew(this MatrixTransform transform, double skew)
	{
		Matrix matrix = transform.Matrix;
		// The same angle is used on both axes: Skew(45) on an identity gives M12 = M21 = 1, so the
		// determinant is 0.
		matrix.Skew(skew, skew);
		transform.Matrix = matrix;
		return transform;
	}

	/// <summary>
	/// 按指定的角度沿 X 轴和 Y 轴倾斜当前 <see cref="MatrixTransform"/>。
	/// </summary>
	/// <param name="transform">要操作的对象。</param>
	/// <param name="skewX">用于沿 x 轴倾斜当前矩阵的逆时针旋转量。</param>
	/// <param name="skewY">用于沿 Y 轴倾斜当前矩阵的逆时针旋转量。</param>
	/// <returns>与此 <see cref="MatrixTransform"/> 相同并按指定角度沿两个轴倾斜的 <see cref="MatrixTransform"/>。</returns>
	public static MatrixTransform Skew(this MatrixTransform transform, double skewX, double skewY)
	{
		Matrix matrix = transform.Matrix;
		matrix.Skew(skewX, skewY);
		transform.Matrix = matrix;
		return transform;
	}

	/// <summary>
	/// 向当前 <see cref="MatrixTransform"/> 的变换矩阵追加指定的偏移向量。
	/// </summary>
	/// <param name="transform">要操作的对象。</param>
	/// <param name="offsetX">追加到当前矩阵的 X 偏移量。</param>
	/// <param name="offsetY">追加到当前矩阵的 Y 偏移量。</param>
	/// <returns>与当前变换相同，并追加了指定偏移向量的此变换。</returns>
	public static MatrixTransform Translate(this MatrixTransform transform, double offsetX, double offsetY)
	{
		Matrix matrix = transform.Matrix;
		// Offsets are added after the existing terms: after Scale(2), Translate(10,0) maps (1,0)
		// to (12,0), not (22,0).
		matrix.Translate(offsetX, offsetY);
		transform.Matrix = matrix;
		return transform;
	}
}
