// Stand-in for MvvmCross: fluent binding sets and descriptions (Bind(..).For(..).To(..).WithConversion(..), Apply).
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using MvvmCross.Binding.Bindings;
using MvvmCross.Converters;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxApplicable
    {
        void Apply();
    }

    internal static class MvxBindingExpressions
    {
        /// <summary>
        /// "v => v.A.B" gives "A.B"; "v => v" gives ""; "v => v.BindClick()" (a method naming the
        /// binding) is run on the target and gives what it returns.
        /// </summary>
        public static string TargetName<T>(Expression<Func<T, object>> expression, T target)
        {
            var body = Unwrap(expression.Body);
            if (body is MethodCallExpression)
                return Convert.ToString(expression.Compile()(target));
            return Path(body, expression.Parameters[0]);
        }

        public static string SourcePath(LambdaExpression expression) => Path(Unwrap(expression.Body), expression.Parameters[0]);

        private static Expression Unwrap(Expression body)
        {
            while (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked || unary.NodeType == ExpressionType.TypeAs))
                body = unary.Operand;
            return body;
        }

        private static string Path(Expression body, ParameterExpression parameter)
        {
            var steps = new List<string>();
            while (body != parameter)
            {
                body = Unwrap(body);
                switch (body)
                {
                    case MemberExpression member:
                        steps.Insert(0, member.Member.Name);
                        body = member.Expression;
                        break;
                    case MethodCallExpression call when call.Method.Name == "get_Item" && call.Arguments.Count == 1:
                        var index = Expression.Lambda(call.Arguments[0]).Compile().DynamicInvoke();
                        body = call.Object;
                        var owner = Unwrap(body) as MemberExpression;
                        if (owner == null)
                            throw new ArgumentException($"Unsupported binding expression: {body}");
                        steps.Insert(0, $"{owner.Member.Name}[{index}]");
                        body = owner.Expression;
                        break;
                    case BinaryExpression binary when binary.NodeType == ExpressionType.ArrayIndex:
                        var arrayIndex = Expression.Lambda(binary.Right).Compile().DynamicInvoke();
                        var array = Unwrap(binary.Left) as MemberExpression;
                        if (array == null)
                            throw new ArgumentException($"Unsupported binding expression: {binary}");
                        steps.Insert(0, $"{array.Member.Name}[{arrayIndex}]");
                        body = array.Expression;
                        break;
                    case ParameterExpression _:
                        body = parameter;
                        break;
                    default:
                        throw new ArgumentException($"Unsupported binding expression: {body}");
                }
            }
            return string.Join(".", steps);
        }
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
            Description.TargetName = MvxBindingExpressions.TargetName(targetPropertyPath, Target);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePropertyPath)
        {
            Description.SourcePath = sourcePropertyPath;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty)
        {
            Description.SourcePath = MvxBindingExpressions.SourcePath(sourceProperty);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To<TOtherSource>(Expression<Func<TOtherSource, object>> sourceProperty)
        {
            Description.SourcePath = MvxBindingExpressions.SourcePath(sourceProperty);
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

        public static void DelayBind(this IMvxBindingContextOwner owner, Action action) => owner.BindingContext.DelayBind(action);

        public static void ClearAllBindings(this IMvxBindingContextOwner owner) => owner.BindingContext?.ClearAllBindings();

        public static void ClearBindings(this IMvxBindingContextOwner owner, object target) => owner.BindingContext?.ClearBindings(target);
    }
}
