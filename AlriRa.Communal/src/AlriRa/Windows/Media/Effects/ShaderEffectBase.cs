/*
 * Base class for pixel-shader effects. It loads a compiled shader from a pack URI that points into
 * this assembly's resources.
 */
using System;
using System.Reflection;
using System.Windows.Media.Effects;

namespace AlriRa.Windows.Media.Effects
{
	/// <summary>
	/// 提供着色器效果基类的支持。
	/// </summary>
	public abstract class ShaderEffectBase : ShaderEffect
	{
		// ReSharper disable once PossibleNullReferenceException
		private static readonly string assemblyShortName = typeof(ShaderEffectBase).Assembly.GetName().Name;

		/// <summary>
		/// 着色器名称。
		/// </summary>
		protected virtual string ShaderName => null;

		/// <summary>
		/// 初始化“<see cref="ShaderEffectBase"/>”类的新实例。
		/// </summary>
		protected ShaderEffectBase()
		{
			// The shader name is ShaderName, or the runtime type name when that is null. For
			// example, a subclass GrayEffect loads Resources/Shaders/GrayEffect.ps.
			base.PixelShader = new PixelShader { UriSource = new Uri("pack://application:,,,/" + assemblyShortName + ";component/Resources/Shaders/" + (this.ShaderName ?? this.GetType().Name) + ".ps", UriKind.Absolute) };
		}
	}
}
