// Stand-in for MvvmCross: reading binding target names and source paths from lambda expressions.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace MvvmCross.Binding.Util
{
    public static class MvxBindingExpressionHelpers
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
}
