using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using SolmeTix.Utils;

namespace SolmeTix.Entities
{
	/// <summary>
	/// Defines extention methods for enumerable 
	/// in the context of a queried entity
	/// </summary>
	public static class InQueryEnumerableExtentionMethods
	{
		/// <summary>
		/// Allows you to specify associations to
		/// be eagerly loaded.
		/// 
		/// You can have multiple With statements
		/// per query e.g. query.With(x => x.Person)
		/// .With(x => x.Customer.Account).
		/// </summary>
		/// <typeparam name="T">Query result type</typeparam>
		/// <param name="expression">
		/// The expression containing the association to be
		/// eagerly loaded.
		/// </param>
		/// <remarks>
		/// The expression is only evaluated during execution of a query
		/// (not merely initialisation, so e.g a .Take(5) does not load
		/// all the items from the database).
		/// 
		/// Using With only makes sense when the type that the initial
		/// query is being built on is an [EntityContainer],
		/// from a repository (e.g. Context.Value&lt;Medicine&gt; ().Filter(a => a.SpecialCourseInfo == null).With(x => x.Person))
		/// </remarks>
		public static object With<T>(this IEnumerable<T> member, Expression<Func<T, object>> expression)
		{			
			// Always throws. The method only exists so the call can appear inside a query
			// expression tree, where the repository's query translator reads it as an eager-load
			// hint without invoking it.
			throw new InvalidOperationException(@"Method InQueryEnumerableExtentionMethods.With<T>(Expression<Func<T, object>> expression)
					must be used only in repository queries (for eager loading purposes). Don't call this method directly from you code.");
		}
	}
}
