// Stand-in for MvvmCross: target bindings (what a binding writes to, and the change events it reads back).
using System;
using System.Reflection;
using System.Windows.Input;
using MvvmCross.Binding.ExtensionMethods;

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetValueType { get; }
        MvxBindingMode DefaultMode { get; }
        void SetValue(object value);
        void SubscribeToEvents();
        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    public interface IMvxEditableTextView
    {
        string CurrentText { get; }
    }

    public abstract class MvxTargetBinding : IMvxTargetBinding
    {
        private readonly WeakReference _target;

        protected MvxTargetBinding(object target)
        {
            _target = new WeakReference(target);
        }

        protected object Target => _target.Target;

        public abstract Type TargetValueType { get; }

        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public abstract void SetValue(object value);

        public virtual void SubscribeToEvents()
        {
        }

        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        protected virtual void FireValueChanged(object newValue) =>
            ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }
    }

    public abstract class MvxTargetBinding<TTarget, TValue> : MvxTargetBinding where TTarget : class
    {
        protected MvxTargetBinding(TTarget target) : base(target)
        {
        }

        protected new TTarget Target => base.Target as TTarget;

        public override Type TargetValueType => typeof(TValue);

        public override void SetValue(object value) => SetValue(value is TValue typed ? typed : default);

        protected abstract void SetValue(TValue value);

        protected void FireValueChanged(TValue newValue) => base.FireValueChanged(newValue);
    }

    /// <summary>Skips writing to a target that is gone, and lets a subclass do the write.</summary>
    public abstract class MvxConvertingTargetBinding : MvxTargetBinding
    {
        private bool _isUpdatingTarget;

        protected MvxConvertingTargetBinding(object target) : base(target)
        {
        }

        protected bool IsUpdatingTarget => _isUpdatingTarget;

        public override void SetValue(object value)
        {
            var target = Target;
            if (target == null)
                return;
            value = MakeSafeValue(value);
            if (ShouldSkipSetValueForViewSpecificReasons(target, value))
                return;
            _isUpdatingTarget = true;
            try
            {
                SetValueImpl(target, value);
            }
            finally
            {
                _isUpdatingTarget = false;
            }
        }

        /// <summary>
        /// This always returns false in this stub. MvvmCross's default instead skips the write when
        /// the target is an IMvxEditableTextView whose current text already parses to the same
        /// number as the value, so typing "1.0" is not overwritten with "1".
        /// </summary>
        protected virtual bool ShouldSkipSetValueForViewSpecificReasons(object target, object value) => false;

        protected virtual object MakeSafeValue(object value) => TargetValueType.MakeSafeValue(value);

        protected abstract void SetValueImpl(object target, object value);

        protected override void FireValueChanged(object newValue)
        {
            // A change caused by our own write is not sent back to the source.
            if (!_isUpdatingTarget)
                base.FireValueChanged(newValue);
        }
    }

    /// <summary>Writes a property of the target through reflection.</summary>
    public class MvxPropertyInfoTargetBinding : MvxConvertingTargetBinding
    {
        public MvxPropertyInfoTargetBinding(object target, PropertyInfo targetPropertyInfo) : base(target)
        {
            TargetPropertyInfo = targetPropertyInfo;
        }

        protected PropertyInfo TargetPropertyInfo { get; }

        public override Type TargetValueType => TargetPropertyInfo.PropertyType;

        protected override void SetValueImpl(object target, object value) => TargetPropertyInfo.SetValue(target, value);
    }

    public class MvxPropertyInfoTargetBinding<T> : MvxPropertyInfoTargetBinding where T : class
    {
        public MvxPropertyInfoTargetBinding(object target, PropertyInfo targetPropertyInfo) : base(target, targetPropertyInfo)
        {
        }

        protected T View => Target as T;
    }

    /// <summary>
    /// Binds a command to an event of the target: raising the event executes the command (with the
    /// binding's command parameter) when it can execute.
    /// </summary>
    public class MvxEventHandlerEventInfoTargetBinding : MvxTargetBinding
    {
        private readonly EventInfo _targetEventInfo;
        private readonly Delegate _handler;
        private ICommand _currentCommand;

        public MvxEventHandlerEventInfoTargetBinding(object target, EventInfo targetEventInfo) : base(target)
        {
            _targetEventInfo = targetEventInfo;
            Action<object, EventArgs> forward = HandleEvent;
            _handler = Delegate.CreateDelegate(targetEventInfo.EventHandlerType, forward.Target, forward.Method);
            _targetEventInfo.AddEventHandler(target, _handler);
        }

        /// <summary>
        /// In MvvmCross, this event binding runs the command with a null parameter, and a command
        /// parameter reaches the command only through a wrapping converter. Here, MvxFullBinding
        /// sets this property directly and it is passed to both CanExecute and Execute.
        /// </summary>
        public object CommandParameter { get; set; }

        public override Type TargetValueType => typeof(ICommand);

        public override void SetValue(object value) => _currentCommand = value as ICommand;

        private void HandleEvent(object sender, EventArgs e)
        {
            var command = _currentCommand;
            if (command != null && command.CanExecute(CommandParameter))
                command.Execute(CommandParameter);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Target != null)
                _targetEventInfo.RemoveEventHandler(Target, _handler);
            base.Dispose(isDisposing);
        }
    }
}
