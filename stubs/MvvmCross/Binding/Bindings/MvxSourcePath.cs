// Stand-in for MvvmCross: the source side of a binding, a property path followed through PropertyChanged.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using MvvmCross.Binding.ExtensionMethods;

namespace MvvmCross.Binding.Bindings.SourceSteps
{
    /// <summary>
    /// Follows a property path from a root object, listening to PropertyChanged on every object
    /// along it, and reports when the value at its end may have changed.
    /// </summary>
    public sealed class MvxSourcePath : IDisposable
    {
        private readonly string[] _steps;
        private readonly List<(INotifyPropertyChanged Owner, PropertyChangedEventHandler Handler)> _listeners =
            new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        private object _root;

        public MvxSourcePath(string path)
        {
            _steps = string.IsNullOrEmpty(path) ? Array.Empty<string>() : path.Split('.');
        }

        public event EventHandler Changed;

        public object Root
        {
            get => _root;
            set
            {
                _root = value;
                Relisten();
            }
        }

        private void Relisten()
        {
            Unlisten();
            var current = _root;
            for (var i = 0; i < _steps.Length && current != null; i++)
            {
                var step = _steps[i];
                if (current is INotifyPropertyChanged notifier)
                {
                    PropertyChangedEventHandler handler = (sender, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == step || e.PropertyName == StepName(step) + "[]")
                        {
                            Relisten();
                            Changed?.Invoke(this, EventArgs.Empty);
                        }
                    };
                    notifier.PropertyChanged += handler;
                    _listeners.Add((notifier, handler));
                }
                if (!TryStep(current, step, out current))
                    break;
            }
        }

        private void Unlisten()
        {
            foreach (var (owner, handler) in _listeners)
                owner.PropertyChanged -= handler;
            _listeners.Clear();
        }

        private static string StepName(string step)
        {
            var bracket = step.IndexOf('[');
            return bracket < 0 ? step : step.Substring(0, bracket);
        }

        private static bool TryStep(object current, string step, out object next)
        {
            next = null;
            if (current == null)
                return false;
            var name = StepName(step);
            var property = FindProperty(current.GetType(), name);
            if (property != null)
            {
                try
                {
                    next = property.GetValue(current);
                }
                catch (TargetInvocationException)
                {
                    // A getter that throws gives the binding no value, as MvvmCross's source binding does.
                    return false;
                }
            }
            else
            {
                // A public field is read as it is; it raises no change of its own.
                var field = current.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
                if (field == null)
                    return false;
                next = field.GetValue(current);
            }
            var bracket = step.IndexOf('[');
            if (bracket >= 0 && next != null)
            {
                var indexText = step.Substring(bracket + 1).TrimEnd(']');
                // Only an IList with an integer index is indexed in this stub, and any other
                // indexed step gives null, whereas MvvmCross's own source path also takes string
                // keys and reads them through the object's indexer, so that a step on a dictionary
                // resolves there.
                if (next is System.Collections.IList list && int.TryParse(indexText, out var index))
                    next = index >= 0 && index < list.Count ? list[index] : null;
                else
                    next = null;
            }
            return true;
        }

        public static PropertyInfo FindProperty(Type type, string name)
        {
            try
            {
                return type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            }
            catch (AmbiguousMatchException)
            {
                // A property hidden with "new": the most derived declaration is the one bound.
                for (var current = type; current != null; current = current.BaseType)
                {
                    var declared = current.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    if (declared != null)
                        return declared;
                }
                return null;
            }
        }

        /// <summary>The value at the end of the path; false when a step is missing, null on the way or its getter throws.</summary>
        public bool TryGetValue(out object value)
        {
            value = _root;
            foreach (var step in _steps)
            {
                if (!TryStep(value, step, out value))
                    return false;
            }
            return true;
        }

        /// <summary>Writes the last property of the path.</summary>
        public void SetValue(object value)
        {
            if (_steps.Length == 0)
                return;
            var owner = _root;
            for (var i = 0; i < _steps.Length - 1; i++)
            {
                if (!TryStep(owner, _steps[i], out owner) || owner == null)
                    return;
            }
            var property = FindProperty(owner.GetType(), StepName(_steps[_steps.Length - 1]));
            if (property != null && property.CanWrite && property.SetMethod.IsPublic)
                property.SetValue(owner, property.PropertyType.MakeSafeValue(value));
        }

        public Type ValueType
        {
            get
            {
                if (_steps.Length == 0)
                    return _root?.GetType() ?? typeof(object);
                var owner = _root;
                for (var i = 0; i < _steps.Length - 1; i++)
                {
                    if (!TryStep(owner, _steps[i], out owner) || owner == null)
                        return typeof(object);
                }
                return FindProperty(owner.GetType(), StepName(_steps[_steps.Length - 1]))?.PropertyType ?? typeof(object);
            }
        }

        public void Dispose() => Unlisten();
    }
}
