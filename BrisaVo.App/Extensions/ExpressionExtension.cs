/*
 * Turns property-selector lambdas such as x => x.Name into reflection data. GetProperty yields the
 * PropertyInfo after checking that it belongs to the source type. GetPropertyPath builds a dotted
 * path of member names.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace BrisaVo.App.Extensions
{
    public static class ExpressionExtension
    {
        /// <summary>
        /// A value-type property selected as object arrives wrapped in a Convert node, so its
        /// operand is unwrapped first. Any other non-member body fails the cast with
        /// InvalidCastException.
        /// </summary>
        private static MemberExpression getMember(Expression expression)
        {
            return expression.NodeType == ExpressionType.Convert ?
                (MemberExpression) ((UnaryExpression) expression).Operand :
                (MemberExpression) expression;
        }

        public static PropertyInfo GetProperty<TSource, TProperty>(this Expression<Func<TSource, TProperty>> expression)
        {
            var type = typeof(TSource);

            if (!(getMember(expression.Body).Member is PropertyInfo member))
            {
                throw new ArgumentException($"Expression '{expression}' refers to a field, not a property.");
            }

            // Accepts properties declared on the source type or on one of its base classes.
            if (type != member.ReflectedType && member.ReflectedType != null && !type.IsSubclassOf(member.ReflectedType))
            {
                throw new ArgumentException($"Expresion '{expression}' refers to a property that is not from type {type}.");
            }

            return member;
        }

        public static string GetPropertyPath<TSource, TProperty>(
            this Expression<Func<TSource, TProperty>> expression
        )
        {
            var path = "";

            // Walks from the outermost member inward and prepends each name, so x => x.A.B gives
            // "A.B". A body that is not a member access leaves the path empty, and Substring then
            // throws ArgumentOutOfRangeException.
            for (var memberExpression = expression.Body as MemberExpression
                ; memberExpression != null
                ; memberExpression = memberExpression.Expression as MemberExpression)
            {
                path = "." + memberExpression.Member.Name + path;
            }

            return path.Substring(1);
        }
    }
}
