// Stand-in for Microsoft.Xaml.Behaviors: triggers and actions, attached through Interaction.Triggers. EventTrigger subscribes to the named event of its object and runs its actions; InvokeCommandAction executes its command; CallMethodAction calls a parameterless method. All work for real.
using System.Linq;
using Expression = System.Linq.Expressions.Expression;
using ParameterExpression = System.Linq.Expressions.ParameterExpression;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>Something a trigger runs.</summary>
    public abstract class TriggerAction : AttachableObject
    {
        internal TriggerAction()
        {
        }

        /// <summary>Runs the action; <paramref name="parameter"/> is what the trigger passes, for an event trigger its event args.</summary>
        protected abstract void Invoke(object parameter);

        internal void CallInvoke(object parameter) => Invoke(parameter);
    }

    /// <summary>The actions of one trigger.</summary>
    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        internal TriggerActionCollection()
        {
        }

        protected override Freezable CreateInstanceCore() => new TriggerActionCollection();
    }

    /// <summary>A condition that runs its actions; the actions are attached to the same object as the trigger.</summary>
    [ContentProperty(nameof(Actions))]
    public abstract class TriggerBase : AttachableObject
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(Actions), typeof(TriggerActionCollection), typeof(TriggerBase), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        internal TriggerBase()
        {
            // Held in a property of the trigger, so the actions share its inheritance context.
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

        protected override void OnAttached()
        {
            base.OnAttached();
            Actions.Attach(AssociatedObject);
        }

        protected override void OnDetaching()
        {
            Actions.Detach();
            base.OnDetaching();
        }

        /// <summary>Runs every action in order with <paramref name="parameter"/>.</summary>
        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions.ToArray())
            {
                action.CallInvoke(parameter);
            }
        }
    }

    /// <summary>The triggers of one object.</summary>
    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        internal TriggerCollection()
        {
        }

        protected override Freezable CreateInstanceCore() => new TriggerCollection();
    }

    /// <summary>Runs its actions, with the event args, each time the event named <see cref="EventName"/> of its object is raised.</summary>
    public class EventTrigger : TriggerBase
    {
        /// <summary>The name of a public instance event of the associated object; "Loaded" unless set.</summary>
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register(nameof(EventName), typeof(string), typeof(EventTrigger), new FrameworkPropertyMetadata("Loaded", OnEventNameChanged));

        private static readonly MethodInfo OnEventMethod = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.Instance | BindingFlags.NonPublic);

        private EventInfo hookedEvent;
        private object hookedSource;
        private Delegate handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            Hook(EventName);
        }

        protected override void OnDetaching()
        {
            Unhook();
            base.OnDetaching();
        }

        private static void OnEventNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var trigger = (EventTrigger)d;
            if (trigger.AssociatedObject is not null)
            {
                trigger.Unhook();
                trigger.Hook((string)e.NewValue);
            }
        }

        private void Hook(string eventName)
        {
            if (string.IsNullOrEmpty(eventName) || AssociatedObject is null)
            {
                return;
            }
            object source = AssociatedObject;
            EventInfo info = source.GetType().GetEvent(eventName, BindingFlags.Instance | BindingFlags.Public)
                ?? throw new ArgumentException($"{source.GetType().Name} has no public event named \"{eventName}\".", nameof(EventName));

            // A handler of the event's own delegate type that passes the second argument (the event args), boxed,
            // to OnEvent; this takes any delegate shape, also ones whose args are not EventArgs.
            Type delegateType = info.EventHandlerType;
            ParameterExpression[] parameters = delegateType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression args = parameters.Length > 1 ? Expression.Convert(parameters[1], typeof(object)) : Expression.Constant(null, typeof(object));
            handler = Expression.Lambda(delegateType, Expression.Call(Expression.Constant(this), OnEventMethod, args), parameters).Compile();
            info.AddEventHandler(source, handler);
            hookedEvent = info;
            hookedSource = source;
        }

        private void Unhook()
        {
            if (hookedEvent is not null)
            {
                hookedEvent.RemoveEventHandler(hookedSource, handler);
            }
            hookedEvent = null;
            hookedSource = null;
            handler = null;
        }

        private void OnEvent(object eventArgs) => InvokeActions(eventArgs);
    }

    /// <summary>
    /// Executes <see cref="Command"/> when invoked, if it can execute. The parameter is
    /// <see cref="CommandParameter"/> when that is set (or bound), else the event args when
    /// <see cref="PassEventArgsToCommand"/> is true, else null.
    /// </summary>
    public sealed class InvokeCommandAction : TriggerAction
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public static readonly DependencyProperty PassEventArgsToCommandProperty =
            DependencyProperty.Register(nameof(PassEventArgsToCommand), typeof(bool), typeof(InvokeCommandAction), new PropertyMetadata(false));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public bool PassEventArgsToCommand
        {
            get => (bool)GetValue(PassEventArgsToCommandProperty);
            set => SetValue(PassEventArgsToCommandProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            if (AssociatedObject is null || Command is not ICommand command)
            {
                return;
            }
            object argument = ReadLocalValue(CommandParameterProperty) != DependencyProperty.UnsetValue
                ? CommandParameter
                : PassEventArgsToCommand ? parameter : null;
            if (command.CanExecute(argument))
            {
                command.Execute(argument);
            }
        }
    }

    /// <summary>
    /// Calls the public parameterless instance method named <see cref="MethodName"/> of
    /// <see cref="TargetObject"/> when invoked; for a delegate target, "Invoke" calls the delegate.
    /// </summary>
    public sealed class CallMethodAction : TriggerAction
    {
        public static readonly DependencyProperty TargetObjectProperty =
            DependencyProperty.Register(nameof(TargetObject), typeof(object), typeof(CallMethodAction), new PropertyMetadata(null));

        public static readonly DependencyProperty MethodNameProperty =
            DependencyProperty.Register(nameof(MethodName), typeof(string), typeof(CallMethodAction), new PropertyMetadata(null));

        public object TargetObject
        {
            get => GetValue(TargetObjectProperty);
            set => SetValue(TargetObjectProperty, value);
        }

        public string MethodName
        {
            get => (string)GetValue(MethodNameProperty);
            set => SetValue(MethodNameProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            object target = TargetObject;
            if (target is null || string.IsNullOrEmpty(MethodName))
            {
                return;
            }
            MethodInfo method = target.GetType().GetMethod(MethodName, BindingFlags.Instance | BindingFlags.Public, Type.EmptyTypes)
                ?? throw new ArgumentException($"{target.GetType().Name} has no public parameterless method named \"{MethodName}\".", nameof(MethodName));
            method.Invoke(target, null);
        }
    }
}
