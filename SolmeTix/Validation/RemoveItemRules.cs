/*
 * Holds the pieces for declaring validation rules on removing items from a collection property.
 * One is an attribute that points a property at a rule set; the other is a rules container base
 * bound to the open IRemoveCollectionItemAction<,> type.
 */
using System;
using System.Linq.Expressions;
using SolmeTix.Actions.Collections;
using SolmeTix.Utils;

namespace SolmeTix.Validation
{
    public class RemoveItemRules
    {
        /// <summary>
        /// Can be applied several times to one property and is inherited. Each constructor forwards
        /// to the base with a rule set name, a container type, both or neither.
        /// </summary>
        [Serializable]
        [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
        public class FromRuleSetAttribute : BaseFromRuleSetAttribute
        {
            public FromRuleSetAttribute()
            {

            }

            public FromRuleSetAttribute(string ruleSetName)
                : base(ruleSetName)
            {

            }

            public FromRuleSetAttribute(Type containerType)
                : base(containerType)
            {

            }

            public FromRuleSetAttribute(string ruleSetName, Type containerType)
                : base(ruleSetName, containerType)
            {

            }
        }

        public abstract class Container<T> : ChangeCollectionRulesContainer<T, FromRuleSetAttribute>
        {
            public Container(Expression<Func<T, object>> propertyExpression)
                : base(propertyExpression, typeof(IRemoveCollectionItemAction<,>))
            {

            }
        }
    }
}
