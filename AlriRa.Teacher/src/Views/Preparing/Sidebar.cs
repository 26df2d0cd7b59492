using System;
using System.Diagnostics;
using AlriRa.Teacher.Models;

namespace AlriRa.Teacher.Views.Preparing
{
	/// <summary>
	/// 左侧边栏的一个选项。
	/// </summary>
	[DebuggerDisplay( "Feature: {" + nameof( Feature ) + "}, Text: {" + nameof( Text ) + "}" )]
	public sealed class Sidebar : ObservableObject
	{
		/// <summary>
		/// 图标。
		/// </summary>
		public Uri Icon { get; }

		/// <summary>
		/// 文本。
		/// </summary>
		public string Text { get; }

		bool hasNewMsg;
		/// <summary>
		/// 是否有新的消息。
		/// </summary>
		public bool HasNewMsg
		{
			get => hasNewMsg;
			set
			{
				// Skip the notification when the value is unchanged.
				if( hasNewMsg == value )
					return;
				hasNewMsg = value;
				OnPropertyChanged( nameof( HasNewMsg ) );
			}
		}

		/// <summary>
		/// 锚。
		/// </summary>
		public string Anchor { get; }

		/// <summary>
		/// 功能。
		/// </summary>
		public Features Feature { get; }

		Sidebar() { }

		/// <summary>
		/// 初始化一个 <see cref="Sidebar"/> 类的新实例。
		/// </summary>
		/// <param name="feature">功能。</param>
		/// <param name="text">文本。</param>
		public Sidebar( Features feature, string text )
		{
			Feature = feature;
			// Anchor is the enum name of the feature, so renaming a Features member changes the
			// anchor.
			Anchor = Feature.ToString();
			// Text also names the icon file, so text "X" loads "模块.X.png" from the theme assembly;
			// renaming the text needs a matching image.
			Icon = GetIcon( Text = text );
		}

		static Uri GetIcon( string text ) => new Uri( $"pack://application:,,,/AlriRa.Themes.Default;component/Images/主窗口/模块.{text}.png", UriKind.Absolute );
	}
}
