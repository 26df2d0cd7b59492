/*
 * A base for views that show or hide themselves to follow the main window's sidebar selection. It
 * shares MainWindow's SelectedSidebar property and binds it one way to the containing window when
 * the template is applied. On each change it records an analytics event named after the sidebar
 * text, and it collapses the view unless that text is in its module list.
 */
using AlriRa.Student.Properties;
using Microsoft.AppCenter.Analytics;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AlriRa.Student.Views.Preparing
{
    public abstract class ModuleBase : UserControl
    {
        private static readonly DependencyProperty SelectedSidebarProperty = MainWindow.SelectedSidebarProperty.AddOwner(typeof(ModuleBase), new PropertyMetadata(OnSelectedSidebarChanged));

        protected Sidebar SelectedSidebar => (Sidebar)this.GetValue(SelectedSidebarProperty);

        protected ReadOnlyCollection<string> Modules { get; }

        protected ModuleBase(params string[] modules)
        {
            this.Modules = new(modules);
        }

        public override void OnApplyTemplate()
        {
            // The binding's source is whichever window contains the control at the moment the
            // template is applied.
            BindingOperations.SetBinding(this, SelectedSidebarProperty,
            new Binding
            {
                Path = new(MainWindow.SelectedSidebarProperty),
                Mode = BindingMode.OneWay,
                Source = Window.GetWindow(this)
            });

            base.OnApplyTemplate();
        }

        protected virtual void OnSelectedSidebarChanged(Sidebar oldValue, Sidebar newValue)
        {
            if (newValue is not null)
            {
                Analytics.TrackEvent(newValue.Text, null);
                // For example, a view built with 课历 and 课程 is visible for a sidebar titled 课程 and
                // collapsed for any other text.
                this.SetCurrentValue(VisibilityProperty, this.Modules.Contains(newValue.Text) ? Visibility.Visible : Visibility.Collapsed);
            }
        }

        private static void OnSelectedSidebarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ModuleBase)d).OnSelectedSidebarChanged((Sidebar)e.OldValue, (Sidebar)e.NewValue);
        }
    }
}
