// Stand-in for Prism's Prism.Commands: DelegateCommand and DelegateCommand<T> as plain ICommand wrappers around delegates; they run for real.
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>A command that calls an action, optionally guarded by a predicate.</summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public DelegateCommand(Action execute) : this(execute, null)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        /// <summary>Raised when WPF re-queries commands, so a guard is re-evaluated.</summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => canExecute?.Invoke() ?? true;

        public void Execute(object parameter) => execute();
    }

    /// <summary>A command that calls an action with its parameter, optionally guarded by a predicate.</summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> execute) : this(execute, null)
        {
        }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        /// <summary>Raised when WPF re-queries commands, so a guard is re-evaluated.</summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>A parameter that is not a <typeparamref name="T"/> (null for a value type included) cannot execute.</summary>
        public bool CanExecute(object parameter) => TryConvert(parameter, out T value) && (canExecute?.Invoke(value) ?? true);

        /// <summary>Throws <see cref="InvalidCastException"/> for a parameter that is not a <typeparamref name="T"/>.</summary>
        public void Execute(object parameter)
        {
            if (!TryConvert(parameter, out T value))
            {
                throw new InvalidCastException($"Parameter of type {parameter?.GetType().FullName ?? "null"} is not a {typeof(T).FullName}.");
            }
            execute(value);
        }

        private static bool TryConvert(object parameter, out T value)
        {
            if (parameter is T typed)
            {
                value = typed;
                return true;
            }
            value = default;
            // Null passes for reference and nullable types.
            return parameter is null && default(T) is null;
        }
    }
}
