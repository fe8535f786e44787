// Stand-in for MvvmCross: binding contexts (a data context plus the bindings that follow it) and their owners.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Binding.Bindings;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxDataConsumer
    {
        object DataContext { get; set; }
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public interface IMvxBindingContext : IMvxDataConsumer, IDisposable
    {
        event EventHandler DataContextChanged;

        IMvxBindingContext Init(object dataContext, object firstBindingKey, IEnumerable<MvxBindingDescription> firstBindingValue);

        void DelayBind(Action action);

        void RegisterBinding(object target, IMvxUpdateableBinding binding);

        void RegisterBindingsWithClearKey(object clearKey, IEnumerable<KeyValuePair<object, IMvxUpdateableBinding>> bindings);

        void ClearBindings(object clearKey);

        void ClearAllBindings();
    }

    /// <summary>
    /// Setting DataContext hands it to every registered binding and runs the delayed bind actions
    /// (once each; an action added while a data context is set runs straight away).
    /// </summary>
    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<Action> _delayedActions = new List<Action>();
        private readonly List<KeyValuePair<object, IMvxUpdateableBinding>> _bindings = new List<KeyValuePair<object, IMvxUpdateableBinding>>();
        private object _dataContext;

        public MvxBindingContext()
        {
        }

        public MvxBindingContext(object dataContext)
        {
            _dataContext = dataContext;
        }

        public event EventHandler DataContextChanged;

        public IMvxBindingContext Init(object dataContext, object firstBindingKey, IEnumerable<MvxBindingDescription> firstBindingValue)
        {
            foreach (var description in firstBindingValue ?? Enumerable.Empty<MvxBindingDescription>())
                RegisterBinding(firstBindingKey, new MvxFullBinding(firstBindingKey, description));
            DataContext = dataContext;
            return this;
        }

        public object DataContext
        {
            get => _dataContext;
            set
            {
                if (ReferenceEquals(_dataContext, value) && value != null)
                    return;
                _dataContext = value;
                OnDataContextChange();
                DataContextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnDataContextChange()
        {
            foreach (var binding in _bindings.ToList())
                binding.Value.DataContext = _dataContext;
            if (_dataContext == null)
                return;
            var actions = _delayedActions.ToList();
            _delayedActions.Clear();
            foreach (var action in actions)
                action();
        }

        public virtual void DelayBind(Action action)
        {
            if (_dataContext != null)
                action();
            else
                _delayedActions.Add(action);
        }

        public virtual void RegisterBinding(object target, IMvxUpdateableBinding binding)
        {
            _bindings.Add(new KeyValuePair<object, IMvxUpdateableBinding>(target, binding));
            if (_dataContext != null)
                binding.DataContext = _dataContext;
        }

        public virtual void RegisterBindingsWithClearKey(object clearKey, IEnumerable<KeyValuePair<object, IMvxUpdateableBinding>> bindings)
        {
            foreach (var pair in bindings)
                RegisterBinding(clearKey, pair.Value);
        }

        public virtual void ClearBindings(object clearKey)
        {
            foreach (var pair in _bindings.Where(b => Equals(b.Key, clearKey)).ToList())
            {
                _bindings.Remove(pair);
                pair.Value.Dispose();
            }
        }

        public virtual void ClearAllBindings()
        {
            var all = _bindings.ToList();
            _bindings.Clear();
            _delayedActions.Clear();
            foreach (var pair in all)
                pair.Value.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
                ClearAllBindings();
        }
    }

    /// <summary>A binding context whose work may be run synchronously (RunSynchronously) or after the current work.</summary>
    public class MvxTaskBasedBindingContext : MvxBindingContext
    {
        public MvxTaskBasedBindingContext()
        {
        }

        public MvxTaskBasedBindingContext(object dataContext) : base(dataContext)
        {
        }

        /// <summary>
        /// Nothing in this stub reads RunSynchronously, so bindings are always updated inline,
        /// exactly as in MvxBindingContext. MvvmCross's task-based context instead updates its
        /// bindings on a background task unless RunSynchronously is set.
        /// </summary>
        public bool RunSynchronously { get; set; }
    }
}
