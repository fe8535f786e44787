// Stand-in for MvvmCross: a binding between a source property path on the data context and a target binding.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Microsoft.Extensions.Logging;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Converters;

namespace MvvmCross.Binding.Bindings
{
    public interface IMvxBinding : IDisposable
    {
    }

    public interface IMvxUpdateableBinding : IMvxBinding
    {
        object DataContext { get; set; }
    }

    public class MvxBindingDescription
    {
        public string TargetName { get; set; }

        /// <summary>Dotted property path on the data context; empty binds the data context itself.</summary>
        public string SourcePath { get; set; }

        public IMvxValueConverter Converter { get; set; }
        public string ConverterName { get; set; }
        public object ConverterParameter { get; set; }
        public object FallbackValue { get; set; }
        public bool HasFallbackValue { get; set; }
        public object CommandParameter { get; set; }
        public bool HasCommandParameter { get; set; }
        public MvxBindingMode Mode { get; set; }

        public override string ToString() => $"{TargetName} <- {SourcePath}";
    }

    /// <summary>
    /// Copies the source value to the target when the data context is set and whenever the source
    /// path reports a change (OneWay, TwoWay, OneTime once); copies target changes back to the
    /// source (TwoWay, OneWayToSource). A converter, or else an automatic converter for the
    /// (value type, target type) pair, turns the value into what the target takes.
    /// </summary>
    public class MvxFullBinding : IMvxUpdateableBinding
    {
        private readonly MvxBindingDescription _description;
        private readonly MvxSourcePath _source;
        private IMvxTargetBinding _targetBinding;
        private readonly MvxBindingMode _mode;
        private object _dataContext;
        private bool _disposed;

        public MvxFullBinding(object target, MvxBindingDescription description)
        {
            _description = description;
            _source = new MvxSourcePath(description.SourcePath);
            _source.Changed += (sender, e) => UpdateTargetFromSource();
            _targetBinding = CreateTargetBinding(target, description);
            _mode = description.Mode != MvxBindingMode.Default ? description.Mode : _targetBinding?.DefaultMode ?? MvxBindingMode.OneWay;
            if (_mode == MvxBindingMode.Default)
                _mode = MvxBindingMode.OneWay;
            if (_targetBinding != null)
            {
                // MvvmCross's binding description has no command parameter of its own; there, a
                // command parameter is applied by wrapping the converter so the target receives a
                // command that carries the parameter. Here, the parameter is handed straight to
                // the event binding, and only when that is the reflection-made event binding.
                if (description.HasCommandParameter && _targetBinding is MvxEventHandlerEventInfoTargetBinding eventBinding)
                    eventBinding.CommandParameter = description.CommandParameter;
                if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource)
                {
                    _targetBinding.ValueChanged += TargetOnValueChanged;
                    _targetBinding.SubscribeToEvents();
                }
            }
        }

        public IMvxTargetBinding TargetBinding => _targetBinding;

        private static IMvxTargetBinding CreateTargetBinding(object target, MvxBindingDescription description)
        {
            if (target == null)
                return null;
            var name = description.TargetName;
            if (string.IsNullOrEmpty(name))
            {
                var names = Mvx.IoCProvider.TryResolve(out IMvxBindingNameLookup lookup) ? lookup : null;
                name = names?.DefaultFor(target.GetType()) ?? Resources.MvxBindingNames.DataContext;
                description.TargetName = name;
            }
            var registry = Mvx.IoCProvider.TryResolve(out IMvxTargetBindingFactoryRegistry found) ? found : DefaultRegistry;
            var binding = registry.CreateBinding(target, name);
            if (binding == null)
                Logging.MvxLogHost.Default?.Log(Microsoft.Extensions.Logging.LogLevel.Warning,
                    "No target binding for {Name} on {Type}", name, target.GetType().FullName);
            return binding;
        }

        private static readonly MvxTargetBindingFactoryRegistry DefaultRegistry = new MvxTargetBindingFactoryRegistry();

        public object DataContext
        {
            get => _dataContext;
            set
            {
                if (_disposed)
                    return;
                _dataContext = value;
                _source.Root = value;
                if (_mode != MvxBindingMode.OneWayToSource)
                    UpdateTargetFromSource(true);
            }
        }

        private void UpdateTargetFromSource(bool initial = false)
        {
            if (_disposed || _targetBinding == null)
                return;
            if (!initial && (_mode == MvxBindingMode.OneTime || _mode == MvxBindingMode.OneWayToSource))
                return;
            object value;
            if (!_source.TryGetValue(out value))
            {
                if (!_description.HasFallbackValue)
                    return;
                value = _description.FallbackValue;
            }
            else
            {
                value = ConvertToTarget(value);
                if (ReferenceEquals(value, MvxBindingConstant.DoNothing))
                    return;
                if (ReferenceEquals(value, MvxBindingConstant.UnsetValue))
                {
                    if (!_description.HasFallbackValue)
                        return;
                    value = _description.FallbackValue;
                }
            }
            _targetBinding.SetValue(value);
        }

        private IMvxValueConverter Converter
        {
            get
            {
                if (_description.Converter == null && !string.IsNullOrEmpty(_description.ConverterName)
                    && Mvx.IoCProvider.TryResolve(out IMvxValueConverterLookup lookup))
                    _description.Converter = lookup.Find(_description.ConverterName);
                return _description.Converter;
            }
        }

        private object ConvertToTarget(object value)
        {
            var targetType = _targetBinding.TargetValueType ?? typeof(object);
            var converter = Converter;
            if (converter != null)
            {
                value = converter.Convert(value, targetType, _description.ConverterParameter, Localization.MvxBindingCulture.Current);
                if (ReferenceEquals(value, MvxBindingConstant.DoNothing) || ReferenceEquals(value, MvxBindingConstant.UnsetValue))
                    return value;
            }
            // A value the target cannot take (e.g. a converter's MvxVisibility for a view's
            // Visibility) goes through the automatic converter for that pair of types.
            if (value != null && !targetType.IsInstanceOfType(value) && Mvx.IoCProvider.TryResolve(out IMvxAutoValueConverters autoConverters))
            {
                var auto = autoConverters.Find(value.GetType(), targetType);
                if (auto != null)
                    return auto.Convert(value, targetType, null, Localization.MvxBindingCulture.Current);
            }
            return value;
        }

        private void TargetOnValueChanged(object sender, MvxTargetChangedEventArgs e)
        {
            if (_disposed || _dataContext == null)
                return;
            var value = e.Value;
            var converter = Converter;
            if (converter != null)
            {
                value = converter.ConvertBack(value, _source.ValueType, _description.ConverterParameter, Localization.MvxBindingCulture.Current);
                if (ReferenceEquals(value, MvxBindingConstant.DoNothing) || ReferenceEquals(value, MvxBindingConstant.UnsetValue))
                    return;
            }
            _source.SetValue(value);
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            _source.Dispose();
            if (_targetBinding != null)
            {
                _targetBinding.ValueChanged -= TargetOnValueChanged;
                _targetBinding.Dispose();
                _targetBinding = null;
            }
        }
    }
}
