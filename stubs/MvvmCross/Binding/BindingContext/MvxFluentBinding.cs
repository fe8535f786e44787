// Stand-in for MvvmCross: fluent binding sets and descriptions (Bind(..).For(..).To(..).WithConversion(..), Apply).
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Util;
using MvvmCross.Converters;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxApplicable
    {
        void Apply();
    }

    public class MvxBaseFluentBindingDescription<TTarget> : IMvxApplicable, IMvxClearKeyApplicable where TTarget : class
    {
        private readonly IMvxBindingContextOwner _bindingContextOwner;
        private readonly object _clearBindingKey;

        protected MvxBaseFluentBindingDescription(IMvxBindingContextOwner bindingContextOwner, TTarget target, object clearBindingKey = null)
        {
            _bindingContextOwner = bindingContextOwner;
            Target = target;
            _clearBindingKey = clearBindingKey;
        }

        protected TTarget Target { get; }

        protected MvxBindingDescription Description { get; } = new MvxBindingDescription();

        void IMvxClearKeyApplicable.Apply(object clearKey) => ApplyWithClearKey(clearKey);

        internal void ApplyWithClearKey(object clearKey)
        {
            var context = _bindingContextOwner.BindingContext;
            if (context == null)
                throw new InvalidOperationException("The binding owner has no BindingContext");
            context.RegisterBinding(clearKey ?? Target, new MvxFullBinding(Target, Description));
        }

        public virtual void Apply() => ApplyWithClearKey(_clearBindingKey);
    }

    public class MvxFluentBindingDescription<TTarget, TSource> : MvxBaseFluentBindingDescription<TTarget> where TTarget : class
    {
        public MvxFluentBindingDescription(IMvxBindingContextOwner bindingContextOwner, TTarget target = null)
            : base(bindingContextOwner, target)
        {
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName)
        {
            Description.TargetName = targetPropertyName;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath)
        {
            Description.TargetName = MvxBindingExpressionHelpers.TargetName(targetPropertyPath, Target);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePropertyPath)
        {
            Description.SourcePath = sourcePropertyPath;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty)
        {
            Description.SourcePath = MvxBindingExpressionHelpers.SourcePath(sourceProperty);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To<TOtherSource>(Expression<Func<TOtherSource, object>> sourceProperty)
        {
            Description.SourcePath = MvxBindingExpressionHelpers.SourcePath(sourceProperty);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> Mode(MvxBindingMode mode)
        {
            Description.Mode = mode;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> OneWay() => Mode(MvxBindingMode.OneWay);

        public MvxFluentBindingDescription<TTarget, TSource> TwoWay() => Mode(MvxBindingMode.TwoWay);

        public MvxFluentBindingDescription<TTarget, TSource> OneWayToSource() => Mode(MvxBindingMode.OneWayToSource);

        public MvxFluentBindingDescription<TTarget, TSource> OneTime() => Mode(MvxBindingMode.OneTime);

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
        {
            Description.ConverterName = converterName;
            Description.Converter = null;
            Description.ConverterParameter = converterParameter;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null)
        {
            Description.Converter = converter;
            Description.ConverterParameter = converterParameter;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion<TValueConverter>(object converterParameter = null)
            where TValueConverter : IMvxValueConverter =>
            WithConversion((IMvxValueConverter)Mvx.IoCProvider.Create(typeof(TValueConverter)), converterParameter);

        public MvxFluentBindingDescription<TTarget, TSource> WithFallback(object fallback)
        {
            Description.FallbackValue = fallback;
            Description.HasFallbackValue = true;
            return this;
        }

        /// <summary>
        /// MvvmCross implements CommandParameter by attaching a command-parameter value converter
        /// that carries the parameter. This stub only records the parameter and HasCommandParameter
        /// on the description, and leaves any converter set earlier in place.
        /// </summary>
        public MvxFluentBindingDescription<TTarget, TSource> CommandParameter(object parameter)
        {
            Description.CommandParameter = parameter;
            Description.HasCommandParameter = true;
            return this;
        }
    }

    /// <summary>A single binding made with CreateBinding; the source type is named in To&lt;TSource&gt;(...).</summary>
    public class MvxFluentBindingDescription<TTarget> : MvxFluentBindingDescription<TTarget, object> where TTarget : class
    {
        public MvxFluentBindingDescription(IMvxBindingContextOwner bindingContextOwner, TTarget target = null)
            : base(bindingContextOwner, target)
        {
        }
    }

    /// <summary>Collects binding descriptions; Apply creates all their bindings in the owner's binding context.</summary>
    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> : IMvxApplicable
        where TOwningTarget : class, IMvxBindingContextOwner
    {
        private readonly TOwningTarget _bindingContextOwner;
        private readonly List<IMvxApplicable> _applicables = new List<IMvxApplicable>();

        public MvxFluentBindingDescriptionSet(TOwningTarget bindingContextOwner)
        {
            _bindingContextOwner = bindingContextOwner;
        }

        public MvxFluentBindingDescription<TOwningTarget, TSource> Bind()
        {
            var description = new MvxFluentBindingDescription<TOwningTarget, TSource>(_bindingContextOwner, _bindingContextOwner);
            _applicables.Add(description);
            return description;
        }

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
        {
            var description = new MvxFluentBindingDescription<TChildTarget, TSource>(_bindingContextOwner, childTarget);
            _applicables.Add(description);
            return description;
        }

        public virtual void Apply()
        {
            foreach (var applicable in _applicables)
                applicable.Apply();
            _applicables.Clear();
        }

        public virtual void ApplyWithClearBindingKey(object clearBindingKey)
        {
            foreach (var applicable in _applicables)
            {
                if (applicable is IMvxClearKeyApplicable applier)
                    applier.Apply(clearBindingKey);
                else
                    applicable.Apply();
            }
            _applicables.Clear();
        }
    }

    internal interface IMvxClearKeyApplicable
    {
        void Apply(object clearKey);
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget target)
            where TTarget : class, IMvxBindingContextOwner =>
            new MvxFluentBindingDescriptionSet<TTarget, TSource>(target);

        public static MvxFluentBindingDescription<TTarget> CreateBinding<TTarget>(this TTarget target)
            where TTarget : class, IMvxBindingContextOwner =>
            new MvxFluentBindingDescription<TTarget>(target, target);

        public static MvxFluentBindingDescription<TViewElement> CreateBinding<TViewElement>(this IMvxBindingContextOwner owner, TViewElement target)
            where TViewElement : class =>
            new MvxFluentBindingDescription<TViewElement>(owner, target);

        /// <summary>Gives the owner a binding context (the type registered for IMvxBindingContext) when it has none.</summary>
        public static void CreateBindingContext(this IMvxBindingContextOwner owner)
        {
            if (owner.BindingContext != null)
                return;
            owner.BindingContext = Mvx.IoCProvider.TryResolve(out IMvxBindingContext context) ? context : new MvxBindingContext();
        }

        public static void CreateBindingContext(this IMvxBindingContextOwner owner, object dataContext)
        {
            owner.CreateBindingContext();
            owner.BindingContext.DataContext = dataContext;
        }

        public static void DelayBind(this IMvxBindingContextOwner owner, Action action) => owner.BindingContext.DelayBind(action);

        public static void ClearAllBindings(this IMvxBindingContextOwner owner) => owner.BindingContext?.ClearAllBindings();

        public static void ClearBindings(this IMvxBindingContextOwner owner, object target) => owner.BindingContext?.ClearBindings(target);
    }
}
