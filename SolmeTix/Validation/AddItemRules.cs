using System;
using System.Linq.Expressions;

namespace SolmeTix.Validation
{
	/// <summary>
	/// Rules for collection works
	/// </summary>
	public class AddItemRules
	{
		/// <summary>
		/// Container which helps you build validation rules for CollectionPropertyAction
		/// </summary>
		/// <typeparam name="T">Object type</typeparam>
		public abstract class Container<T> : ChangeCollectionRulesContainer<T, FromRuleSetAttribute>
		{
			/// <summary>
			/// Container ctor.
			/// </summary>
			/// <param name="propertyExpression"></param>
			public Container(Expression<Func<T, object>> propertyExpression)
				: base(propertyExpression, typeof(Actions.Collections.IAddCollectionItemAction<,>))
			{}
		}

		/// <summary>
		/// RuleSetFromAttribute
		/// </summary>
		[Serializable]
		[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
		public class FromRuleSetAttribute : BaseFromRuleSetAttribute
		{
			/// <summary>
			/// RuleSetFromAttribute.
			/// Gets rule set from default rule set 
			/// of class which executes current action.
			/// </summary>
			public FromRuleSetAttribute()
			{ }

			/// <summary>
			/// RuleSetFromAttribute.
			/// Gets rule set first from objects default 
			/// rule set. If rule set doesn't exist then 
			/// from specified container.
			/// </summary>
			/// <param name="ruleSetName"></param>
			public FromRuleSetAttribute(string ruleSetName)
				: base(ruleSetName)
			{ }

			/// <summary>
			/// RuleSetFromAttribute.
			/// Gets rule set from specified container.
			/// </summary>
			/// <param name="containerType"></param>
			public FromRuleSetAttribute(Type containerType)
				: base(containerType)
			{ }

			/// <summary>
			/// RuleSetAttribute.
			/// Gets rule set first from specified container. 
			/// If rule set doesn't exist then from specified.
			/// </summary>
			/// <param name="ruleSetName"></param>
			/// <param name="containerType"></param>
			public FromRuleSetAttribute(string ruleSetName, Type containerType)
				: base(ruleSetName, containerType)
			{ }
		}
	}
}
