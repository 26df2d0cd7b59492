using System;
using System.Windows;
using System.Windows.Threading;

namespace AlriRa.ComponentModel
{
    /// <summary>
    /// Base of the view models: property change notification (<see cref="ObservableObject"/>) and
    /// the dispatcher of the UI thread that created the view model.
    /// </summary>
    public abstract class ViewModelBase : ObservableObject
    {
        /// <summary>
        /// The application's dispatcher, else that of the creating thread.
        /// </summary>
        protected Dispatcher Dispatcher { get; } = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
    }
}

namespace AlriRa.Windows
{
    /// <summary>
    /// Base of the view models that drive a whole window or page.
    /// </summary>
    public abstract class WindowBaseModel : ComponentModel.ViewModelBase
    {
    }
}

namespace AlriRa.Communal
{
    /// <summary>
    /// A window view model for windows of type <typeparamref name="TWindow"/>.
    /// </summary>
    public abstract class WindowBaseModel<TWindow> : Windows.WindowBaseModel where TWindow : Window
    {
    }
}
