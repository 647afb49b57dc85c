using SolmeTix.Actions;
using SolmeTix.Actions.Collections;
using SolmeTix.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace SolmeTix.Validation
{
	/// <summary>
	/// Base class for specific collection validation rules
	/// </summary>
	/// <typeparam name="T">Target instance type</typeparam>
	public abstract class ChangeCollectionRulesContainer<T, ATTRIBUTE> : RulesContainer<IObjectPropertyAction>
		where ATTRIBUTE: BaseFromRuleSetAttribute
	{
		/// <summary>
		/// Property
		/// </summary>
		protected PropertyInfo Property { get; private set; }
		/// <summary>
		/// Type of item
		/// </summary>
		protected Type ItemType { get; private set; }
		private string PropertyFullName
		{
			get
			{
				return "{0}.{1}".FormatWith(Property.DeclaringType.FullName, Property.Name);
			}
		}

		IEnumerable<string> _ruleSetNames;
		Type _actionType;
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="propertyExpression">Collection property expression (e.g. x => x.People)</param>
		/// <param name="actionType">Action type for which to make validation container</param>
		public ChangeCollectionRulesContainer(Expression<Func<T, object>> propertyExpression, Type actionType)
		{
			Guard.Null(() => propertyExpression);
			Guard.Null(() => actionType);
			// The action type must be an open or closed IChangeCollectionAction.
			Guard.If(!actionType.Is(typeof(IChangeCollectionAction<,>)), () => actionType);
			_actionType = actionType;
			Property = Type<T>.GetProperty(propertyExpression);
			// Only enumerable properties are accepted. The item type is taken from their
			// IEnumerable<> argument.
			if (!Property.PropertyType.Is(typeof(IEnumerable<>)))
				throw new NotSupportedException();
			// Named rule sets from the attributes come first, without duplicates, and null is
			// always appended last, so the default rule set is always included.
			_ruleSetNames = Property.GetCustomAttributes<ATTRIBUTE>(false)
				.Where(attribute => attribute.RuleSet != null).Select(attribute => attribute.RuleSet)
				.Distinct().Concat(new string[] { null });
			ItemType = Property.PropertyType.GetGenericArgument(typeof(IEnumerable<>));
		}

		/// <summary>
		/// Returns Rule sets
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<string> RuleSets
		{
			get
			{
				return _ruleSetNames;
			}			
		}

		/// <summary>
		/// Checks validity of action for the container
		/// </summary>
		/// <param name="action">Action for which to check applicability of container</param>
		/// <returns>true or false</returns>
		protected sealed override bool CanTune(IObjectPropertyAction action)
		{
			var actionType = action.GetType();
			if (!actionType.Is(_actionType))
				return false;
			// An action for a property declared on an interface carries the full name
			// "InterfaceFullName.Property", which is the form built by PropertyFullName. That form
			// is accepted only when the property is declared on an interface.
			if (Property.Name != action.PropertyName)
			{
				if (!Property.DeclaringType.IsInterface)
					return false;
				if (PropertyFullName != action.PropertyName)
					return false;
			}
			var genericArguments = actionType.GetGenericArguments(typeof(IChangeCollectionAction<,>));
			// The owner type of the action may derive from T, but the item type must match
			// exactly. An action on a base or derived item type does not match.
			if (!typeof(T).IsAssignableFrom(genericArguments[0]))
				return false;
			if (ItemType != genericArguments[1])
				return false;
			return true;
		}

		/// <summary>
		/// Returns list of Validation argument types
		/// </summary>
		/// <param name="action">Action for which to check applicability of container</param>
		/// <returns>Validation argument types</returns>
		/// <remarks>
		/// For example, we have Customer class and Action.Collection(instance, item), 
		/// this function returns types: Action.CollectionActionArgs&lt;Customer, Person&gt;, Pair&lt;Customer, Person&gt;
		/// and item type: Person
		/// </remarks>
		protected sealed override IEnumerable<Type> GetValidationArguments(IObjectPropertyAction action)
		{
			var actionType = action.GetType();
			Type[] genericArguments = actionType.GetGenericArguments(typeof(IChangeCollectionAction<,>));
			return GetValidationArgumentsTypes(genericArguments[0], genericArguments[1]);
		}
		/// <summary>
		/// Returns list of Validation argument types
		/// </summary>
		/// <param name="ownerType">Type of instance</param>
		/// <param name="itemType">Item type</param>
		/// <returns>Validation argument types</returns>
		/// <remarks>
		/// For example, we have Customer class and Action.Collection(instance, item), 
		/// this function returns types: Action.CollectionActionArgs&lt;Customer, Person&gt;, Pair&lt;Customer, Person&gt;
		/// and item type: Person
		/// </remarks>
		protected virtual IEnumerable<Type> GetValidationArgumentsTypes(Type ownerType, Type itemType)
		{
			yield return typeof(ChangeCollectionActionArgs<,>).MakeGenericType(ownerType, itemType);
			yield return typeof(Pair<,>).MakeGenericType(ownerType, itemType);
			// This pair passes the item's Type, not the item itself.
			yield return typeof(Pair<,>).MakeGenericType(ownerType, typeof(Type));//(instance, item type)

			yield return itemType;
			// The owner is added as an argument on its own only when owner and item types are
			// unrelated, so a single-typed rule cannot bind to either of them.
			if (!ownerType.IsAssignableFrom(itemType) && !itemType.IsAssignableFrom(ownerType))
				yield return ownerType;
		}
	}
}
