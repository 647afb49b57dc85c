/*
 * Declares rule-set attributes and a rules container for object edit actions. A container subclass
 * tunes only object edit actions whose entity type is assignable to its TYPE. It asks for rules
 * under three argument types built from that entity type. The attributes name a rule set and a
 * container type, and either may be left null.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Actions;
using SolmeTix.Actions.Objects;
using SolmeTix.Actions.PropertyAccess;
using SolmeTix.Utils;

namespace SolmeTix.Validation
{
	public class ObjectEditRules
	{
		/// <summary>
		/// Unlike its base, which targets properties, this attribute goes on classes, structs and
		/// interfaces, more than once each.
		/// </summary>
		[Serializable]
		[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, Inherited = true, AllowMultiple = true)]
		public class FromRuleSetAttribute : BaseFromRuleSetAttribute
		{
			public FromRuleSetAttribute()
			{ }

			public FromRuleSetAttribute(string ruleSetName)
				: base(ruleSetName)
			{}

			public FromRuleSetAttribute(Type containerType)
				: base(containerType)
			{}

			public FromRuleSetAttribute(string ruleSetName, Type containerType)
				: base(ruleSetName, containerType)
			{}
		}

		public abstract class Container<TYPE> : RulesContainer<IAction>
		{
			protected override bool CanTune(IAction action)
			{
				Type actionType = action.GetType();
				if (actionType.Is(typeof(IObjectEditAction<>)) == false)
					return false;
				// The entity type comes from the IObjectEditAction<> argument. A TYPE of object
				// accepts every entity, and a concrete TYPE accepts that type and its subtypes.
				if (typeof(TYPE).IsAssignableFrom(actionType.GetGenericArgument(typeof(IObjectEditAction<>))) == false)
					return false;
				return true;
			}

			protected sealed override IEnumerable<Type> GetValidationArguments(IAction action)
			{
				Type entityType = action.GetType().GetGenericArgument(typeof(IObjectEditAction<>));
				return GetValidationArgumentsTypes(entityType);
			}

			protected virtual IEnumerable<Type> GetValidationArgumentsTypes(Type objectType)
			{
				// Example: entity Order yields ObjectEditActionArgs<Order>, Order and Pair<Order,
				// string>.
				yield return typeof(ObjectEditActionArgs<>).MakeGenericType(objectType);
				yield return objectType;
				yield return typeof(Pair<,>).MakeGenericType(objectType, typeof(string));
			}
		}
	}

	[Serializable]
	[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
	public abstract class BaseFromRuleSetAttribute : Attribute
	{
		public BaseFromRuleSetAttribute()
			: this(null, null)
		{ }

		public BaseFromRuleSetAttribute(string ruleSetName)
			: this(ruleSetName, null)
		{}

		public BaseFromRuleSetAttribute(Type containerType)
			: this(null, containerType)
		{}

		public BaseFromRuleSetAttribute(string ruleSetName, Type containerType)
		{
			RuleSet = ruleSetName;
			Container = containerType;
		}

		public Type Container { get; set; }

		public string RuleSet { get; set; }
	}
}
