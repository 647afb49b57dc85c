/*
 * Combines two predicate expressions into one lambda over the first one's parameters. The second
 * predicate is called on those parameters through Expression.Invoke, and the bodies are joined
 * with short-circuiting AndAlso or OrElse.
 */
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;

namespace System
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ExpressionExtentionMethods
	{
		public static Expression<Func<T, bool>> And<T>(
			this Expression<Func<T, bool>> expressionOne,
			Expression<Func<T, bool>> expressionTwo)
		{
			// For example, x => x > 0 and y => y < 5 become x => x > 0 && Invoke(y => y < 5, x).
			var invokedExpr = Expression.Invoke(expressionTwo, expressionOne.Parameters.Cast<Expression>());

			return Expression.Lambda<Func<T, bool>>
				(Expression.AndAlso(expressionOne.Body, invokedExpr), expressionOne.Parameters);
		}

		public static Expression<Func<T, bool>> Or<T>(
			this Expression<Func<T, bool>> expressionOne,
			Expression<Func<T, bool>> expressionTwo)
		{
			var invokedExpr = Expression.Invoke(expressionTwo, expressionOne.Parameters.Cast<Expression>());

			return Expression.Lambda<Func<T, bool>>
				(Expression.OrElse(expressionOne.Body, invokedExpr), expressionOne.Parameters);
		}
	}
}
