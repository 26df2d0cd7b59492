/*
 * Base for content controls that show or hide themselves as the main window's sidebar selection
 * changes. After its template is applied, each control binds that selection two-way to its host
 * window, and each non-null change is logged to analytics and sets visibility from Features.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using AlriRa.Teacher.Models;
using Microsoft.AppCenter.Analytics;

namespace AlriRa.Teacher.Views.Preparing
{
	/// <summary>
	/// 所有左侧边栏 <see cref="UserControl"/> 的基类。
	/// </summary>
	public abstract class ModuleBase : UserControl
	{
		/// <summary>
		/// 所有中间栏内容的名字。
		/// </summary>
		protected ReadOnlyCollection<string> Modules { get; }

		/// <summary>
		/// 所有可用的功能。
		/// </summary>
		public Features Features { get; private set; }

		/// <summary>
		/// 初始化一个 <see cref="ModuleBase"/> 类的新实例。
		/// </summary>
		/// <param name="features">所有可用的功能。</param>
		protected ModuleBase( Features features ) => Features = features;

		/// <inheritdoc/>
		public override void OnApplyTemplate()
		{
			var selectedSidebarProperty = MainWindow.SelectedSidebarProperty;
			var path = new PropertyPath( selectedSidebarProperty );
			const BindingMode mode = BindingMode.TwoWay;
			// The window is looked up when the template is applied, by which time the control sits
			// in that window's visual tree.
			var source = Window.GetWindow( this );
			SetBinding( SelectedSidebarProperty, new Binding { Path = path, Mode = mode, Source = source } );

			base.OnApplyTemplate();
		}

		protected virtual void OnSelectedSidebarChanged( Sidebar oldValue, Sidebar newValue )
		{
			if( newValue is null )
				return;

			Analytics.TrackEvent( newValue.Text );
			// Every bit of the item's flag must be present: Features 0b011 with item 0b010 gives
			// 0b010, so Visible; item 0b100 gives 0, so Collapsed.
			SetCurrentValue( VisibilityProperty, ( Features & newValue.Feature ) == newValue.Feature ? Visibility.Visible : Visibility.Collapsed );
		}

		static void OnSelectedSidebarChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) => ( (ModuleBase)d ).OnSelectedSidebarChanged( (Sidebar)e.OldValue, (Sidebar)e.NewValue );

		/// <summary>
		/// AddOwner reuses the main window's property, so the binding path can name that property
		/// directly.
		/// </summary>
		static readonly DependencyProperty SelectedSidebarProperty = MainWindow.SelectedSidebarProperty.AddOwner(
			typeof( ModuleBase ),
			new PropertyMetadata( OnSelectedSidebarChanged )
		);
	}
}
