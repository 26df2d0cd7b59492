using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;

namespace AlriRa.Windows.Input
{
    /// <summary>
    /// 用于把任何可执行逻辑转发到命令处理程序的泛型 <see cref="ICommand"/> 实现
    /// </summary>
    /// <typeparam name="T">
    /// 转发目标的参数类型。
    /// </typeparam>
    public class RelayCommand<T> : ObservableObject, ICommand
    {
        private readonly Action<T> execute;
        private readonly Action<ICommand, T>? callback;
        private readonly Predicate<T>? canExecute;
        private EventHandler? canExecuteChanged;

        /// <summary>
        /// 当引发影响<see cref="ICommand"/>是否应执行的更改时发生。
        /// </summary>
        public event EventHandler? CanExecuteChanged
        {
            add
            {
                // Handlers are also attached to CommandManager.RequerySuggested, so WPF re-queries
                // CanExecute on input without any explicit raise.
                CommandManager.RequerySuggested += value;
                // The private copy lets RaiseCanExecuteChanged notify only this command's
                // listeners.
                canExecuteChanged += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
                canExecuteChanged -= value;
            }
        }

        /// <summary>
        /// 初始化 <see cref="RelayCommand{T}"/> 类的新实例。
        /// </summary>
        /// <param name="execute">
        /// 在调用该命令时要执行的委托。
        /// </param>
        public RelayCommand(Action<T> execute)
            : this(execute, default(Predicate<T>?))
        {
        }

        /// <summary>
        /// 初始化 <see cref="RelayCommand{T}"/> 类的新实例。
        /// </summary>
        /// <param name="execute">
        /// 在调用该命令时要执行的委托。
        /// </param>
        /// <param name="callback">
        /// <paramref name="execute"/> 委托的回调。
        /// </param>
        public RelayCommand(Action<T> execute, Action<ICommand, T>? callback)
            : this(execute, callback, default(Predicate<T>?))
        {
        }

        /// <summary>
        /// 初始化 <see cref="RelayCommand{T}"/> 类的新实例。
        /// </summary>
        /// <param name="execute">
        /// 在调用该命令时要执行的委托。
        /// </param>
        /// <param name="canExecute">
        /// 用于确定此命令是否可以执行的委托。
        /// </param>
        public RelayCommand(Action<T> execute, Predicate<T>? canExecute)
            : this(execute, default(Action<ICommand, T>?), canExecute)
        {
        }

        /// <summary>
        /// 初始化 <see cref="RelayCommand{T}"/> 类的新实例。
        /// </summary>
        /// <param name="execute">
        /// 在调用该命令时要执行的委托。
        /// </param>
        /// <param name="callback">
        /// <paramref name="execute"/> 委托的回调。
        /// </param>
        /// <param name="canExecute">
        /// 用于确定此命令是否可以执行的委托。
        /// </param>
        public RelayCommand(Action<T> execute, Action<ICommand, T>? callback, Predicate<T>? canExecute)
        {
            // Only execute is required; callback and canExecute may be null.
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));

            this.callback = callback;
            this.canExecute = canExecute;
        }

        /// <inheritdoc/>
        [DebuggerStepThrough]
        public bool CanExecute(T parameter)
        {
            // A missing predicate counts as "can execute".
            return canExecute?.Invoke(parameter) != false;
        }

        /// <inheritdoc/>
        [DebuggerStepThrough]
        public void Execute(T parameter)
        {
            execute?.Invoke(parameter);
            // The callback runs after execute and receives this command; it does not run if
            // execute throws.
            callback?.Invoke(this, parameter);
        }

        /// <summary>
        /// 引发 <see cref="CanExecuteChanged"/> 事件。
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        #region ICommand 成员

        /// <inheritdoc/>
        [DebuggerStepThrough]
        bool ICommand.CanExecute(object? parameter)
        {
            // A null parameter cast to a value-type T throws; for a reference T it passes null to
            // the predicate.
            return canExecute == null || canExecute((T)parameter!);
        }

        /// <inheritdoc/>
        [DebuggerStepThrough]
        void ICommand.Execute(object? parameter)
        {
            // The cast throws InvalidCastException when the bound parameter is not a T.
            Execute((T)parameter!);
        }

        #endregion
    }

    /// <summary>
    /// 具有用户界面属性的泛型 <see cref="RelayCommand{T}"/>
    /// </summary>
    public sealed class RelayUICommand<T> : RelayCommand<T>, INotifyPropertyChanged
    {
        private string text;

        /// <summary>
        /// 获取和设置命令的文本。
        /// </summary>
        public string Text
        {
            get => text;
            set
            {
                // Ordinal comparison, so text that differs only in case still raises
                // PropertyChanged.
                if (string.Equals(text, value, StringComparison.Ordinal))
                {
                    return;
                }

                text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        /// <summary>
        /// 初始化 <see cref="RelayUICommand{T}"/> 类的新实例。
        /// </summary>
        /// <param name="text">
        /// 要设置到属性上的命令的文本。
        /// </param>
        /// <param name="execute">
        /// 在调用该命令时要执行的委托。
        /// </param>
        public RelayUICommand(string text, Action<T> execute)
            : base(execute)
        {
            // Assigned through the property so the text is set only after the base constructor has
            // checked execute.
            Text = text;
        }

        /// <summary>
        /// 初始化 <see cref="RelayUICommand{T}"/> 类的新实例。
        /// </summary>
        /// <param name="text">
        /// 要设置到属性上的命令的文本。
        /// </param>
        /// <param name="execute">
        /// 在调用该命令时要执行的委托。
        /// </param>
        /// <param name="callback">
        /// <paramref name="execute"/> 委托的回调。
        /// </param>
        public RelayUICommand(string text, Action<T> execute, Action<ICommand, T>? callback)
            : base(execute, callback)
        {
            Text = text;
        }

        /// <summary>
        /// 初始化 <see cref="RelayUICommand{T}"/> 类的新实例。
        /// </summary>
        /// <param name="text">
        /// 要设置到属性上的命令的文本。
        /// </param>
        /// <param name="execute">
        /// 在调用该命令时要执行的委托。
        /// </param>
        /// <param name="canExecute">
        /// 用于确定此命令是否可以执行的委托。
        /// </param>
        public RelayUICommand(string text, Action<T> execute, Predicate<T>? canExecute)
            : base(execute, canExecute)
        {
            Text = text;
        }

        /// <summary>
        /// 初始化 <see cref="RelayUICommand{T}"/> 类的新实例。
        /// </summary>
        /// <param name="text">
        /// 要设置到属性上的命令的文本。
        /// </param>
        /// <param name="execute">
        /// 在调用该命令时要执行的委托。
        /// </param>
        /// <param name="callback">
        /// <paramref name="execute"/> 委托的回调。
        /// </param>
        /// <param name="canExecute">
        /// 用于确定此命令是否可以执行的委托。
        /// </param>
        public RelayUICommand(string text, Action<T> execute, Action<ICommand, T>? callback, Predicate<T>? canExecute)
            : base(execute, callback, canExecute)
        {
            Text = text;
        }
    }

    /// <summary>
    /// 用于把任何可执行逻辑转发到命令处理程序的具体 <see cref="ICommand"/> 实现
    /// </summary>
    public class RelayCommand : ObservableObject, ICommand
    {
        private readonly Action execute;
        private readonly Action<ICommand>? callback;
        private readonly Func<bool>? canExecute;
        private EventHandler? canExecuteChanged;

        /// <summary>
        /// 当引发影响<see cref="ICommand"/>是否应执行的更改时发生
        /// </summary>
        public event EventHandler? CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
                canExecuteChanged += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
                canExecuteChanged -= value;
            }
        }

        /// <summary>
        /// 初始化 <see cref="RelayCommand"/> 类的新实例。
        /// </summary>
        /// <param name="execute">
        /// 在调用该命令时要执行的委托。
        /// </param>
        public RelayCommand(Action execute)
            : this(execute, default(Func<bool>?))
        {
        }

        /// <summary>
        /// 初始化 <see cref="RelayCommand"/> 类的新实例。
        /// </summary>
        /// <param name="execute">
        /// 在调用该命令时要执行的委托。
        /// </param>
        /// <param name="callback">
        /// <paramref name="execute"/> 委托的回调。
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="execute"/> 为 <see langword="null"/>。
        /// </exception>
        public RelayCommand(Action execute, Action<ICommand>? callback)
            : this(execute, callback, default(Func<bool>?))
        {
        }

        /// <summary>
        /// 初始化 <see cref="RelayCommand"/> 类的新实例。
        /// </summary>
        /// <param name="execute">
        /// 在调用该命令时要执行的委托。
        /// </param>
        /// <param name="canExecute">
        /// 用于确定此命令是否可以执行的委托。
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="execute"/> 为 <see langword="null"/>。
        /// </exception>
        public RelayCommand(Action execute, Func<bool>? canExecute)
            : this(execute, default(Action<ICommand>?), canExecute)
        {
        }

        /// <summary>
        /// 初始化 <see cref="RelayCommand"/> 类的新实例。
        /// </summary>
        /// <param name="execute">
        /// 在调用该命令时要执行的委托。
        /// </param>
        /// <param name="callback">
        /// <paramref name="execute"/> 委托的回调。
        /// </param>
        /// <param name="canExecute">
        /// 用于确定此命令是否可以执行的委托。
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="execute"/> 为 <see langword="null"/>。
        /// </exception>
        public RelayCommand(Action execute, Action<ICommand>? callback, Func<bool>? canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));

            this.callback = callback;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// 引发 <see cref="CanExecuteChanged"/> 事件。
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 获取一个值指示 <see cref="Execute"/> 方法是否可以执行。 
        /// </summary>
        /// <returns>
        /// 如果可以执行此命令，则为 <see langword="true"/>；否则为 <see langword="false"/>。
        /// </returns>
        [DebuggerStepThrough]
        public bool CanExecute()
        {
            // With no predicate the command can always execute.
            return canExecute?.Invoke() != false;
        }

        /// <summary>
        /// 执行此命令。
        /// </summary>
        [DebuggerStepThrough]
        public void Execute()
        {
            execute?.Invoke();
            // The callback runs after execute and receives this command.
            callback?.Invoke(this);
        }

        #region ICommand 成员

        /// <inheritdoc/>
        [DebuggerStepThrough]
        bool ICommand.CanExecute(object? parameter)
        {
            // The parameter is ignored; this command takes no argument.
            return CanExecute();
        }

        /// <inheritdoc/>
        [DebuggerStepThrough]
        void ICommand.Execute(object? parameter)
        {
            Execute();
        }

        #endregion
    }

    /// <summary>
    /// 具有用户界面属性的 <see cref="RelayCommand"/>
    /// </summary>
    public sealed class RelayUICommand : RelayCommand, INotifyPropertyChanged
    {
        private string text;

        /// <summary>
        /// 获取和设置命令的文本。
        /// </summary>
        public string Text
        {
            get => text;
            set
            {
                // Only a real ordinal change raises PropertyChanged.
                if (string.Equals(text, value, StringComparison.Ordinal))
                {
                    return;
                }

                text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        /// <summary>
        /// 初始化 <see cref="RelayUICommand"/> 类的新实例。
        /// </summary>
        /// <param name="text">
        /// 要设置到属性上的命令的文本。
        /// </param>
        /// <param name="execute">
        /// 在调用该命令时要执行的委托。
        /// </param>
        public RelayUICommand(string text, Action execute)
            : base(execute)
        {
            Text = text;
        }

        /// <summary>
        /// 初始化 <see cref="RelayUICommand"/> 类的新实例。
        /// </summary>
        /// <param name="text">
        /// 要设置到属性上的命令的文本。
        /// </param>
        /// <param name="execute">
        /// 在调用该命令时要执行的委托。
        /// </param>
        /// <param name="callback">
        /// <paramref name="execute"/> 委托的回调。
        /// </param>
        public RelayUICommand(string text, Action execute, Action<ICommand>? callback)
            : base(execute, callback)
        {
            Text = text;
        }

        /// <summary>
        /// 初始化 <see cref="RelayUICommand"/> 类的新实例。
        /// </summary>
        /// <param name="text">
        /// 要设置到属性上的命令的文本。
        /// </param>
        /// <param name="execute">
        /// 在调用该命令时要执行的委托。
        /// </param>
        /// <param name="canExecute">
        /// 用于确定此命令是否可以执行的委托。
        /// </param>
        public RelayUICommand(string text, Action execute, Func<bool>? canExecute)
            : base(execute, canExecute)
        {
            Text = text;
        }

        /// <summary>
        /// 初始化 <see cref="RelayUICommand"/> 类的新实例。
        /// </summary>
        /// <param name="text">
        /// 要设置到属性上的命令的文本。
        /// </param>
        /// <param name="execute">
        /// 在调用该命令时要执行的委托。
        /// </param>
        /// <param name="callback">
        /// <paramref name="execute"/> 委托的回调。
        /// </param>
        /// <param name="canExecute">
        /// 用于确定此命令是否可以执行的委托。
        /// </param>
        public RelayUICommand(string text, Action execute, Action<ICommand>? callback, Func<bool>? canExecute)
            : base(execute, callback, canExecute)
        {
            Text = text;
        }
    }
}
