/*
 * Gives strongly typed access to the actions of TYPE through lambda expressions. Each method
 * resolves the property or method the expression selects through the Type<TYPE> helpers, then asks
 * the action manager for the action of the matching interface, keyed by that member's name.
 * Methods returning nothing map to IMethodCallAction interfaces with bool in the RESULT slot. The
 * facade holds only the action manager and can be constructed only from inside the assembly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using SolmeTix.Actions.Collections;
using SolmeTix.Actions.CustomActions;
using SolmeTix.Actions.PropertyAccess;
using System.Reflection;

namespace SolmeTix.Actions
{
    public sealed class TypeActionsFacade<TYPE>
    {
        readonly IActionManager actionManger;

        internal TypeActionsFacade(IActionManager actionManger)
        {
            this.actionManger = actionManger;
        }

        /// <summary>
        /// Example: SetProperty(x =&gt; x.Title) on a string property requests
        /// ISetPropertyAction&lt;TYPE, string&gt; under the resolved property's Name, Title.
        /// </summary>
        public ISetPropertyAction<TYPE, PROPERTY> SetProperty<PROPERTY>(Expression<Func<TYPE, PROPERTY>> propertyExpression)
        {
            var prop = Type<TYPE>.GetProperty(propertyExpression);

            return actionManger.GetAction<ISetPropertyAction<TYPE, PROPERTY>>(prop.Name);
        }

        public IGetPropertyAction<TYPE, PROPERTY> GetProperty<PROPERTY>(Expression<Func<TYPE, PROPERTY>> propertyExpression)
        {
            var prop = Type<TYPE>.GetProperty(propertyExpression);

            return actionManger.GetAction<IGetPropertyAction<TYPE, PROPERTY>>(prop.Name);
        }

        /// <summary>
        /// The expression is typed as IEnumerable&lt;ITEM&gt;, so ITEM is inferred from the
        /// collection's element type; the action is still keyed by property name alone.
        /// </summary>
        public IAddCollectionItemAction<TYPE, ITEM> AddItem<ITEM>(Expression<Func<TYPE, IEnumerable<ITEM>>> propertyExpression)
        {
            var prop = Type<TYPE>.GetProperty(propertyExpression);

            return actionManger.GetAction<IAddCollectionItemAction<TYPE, ITEM>>(prop.Name);
        }

        /// <summary>
        /// Same lookup as AddItem, but requesting the remove-item action interface.
        /// </summary>
        public IRemoveCollectionItemAction<TYPE, ITEM> RemoveItem<ITEM>(Expression<Func<TYPE, IEnumerable<ITEM>>> propertyExpression)
        {
            var prop = Type<TYPE>.GetProperty(propertyExpression);

            return actionManger.GetAction<IRemoveCollectionItemAction<TYPE, ITEM>>(prop.Name);
        }

        /// <summary>
        /// Func overloads pass the expression to GetFuncMethod and key the action by the method's
        /// name only; what sets the overloads apart is the generic arity of the requested
        /// interface.
        /// </summary>
        public IMethodCallAction<TYPE, RESULT> MethodCall<RESULT>(Expression<Func<TYPE, RESULT>> methodExpression)
        {
            var method = Type<TYPE>.GetFuncMethod(methodExpression);

            return actionManger.GetAction<IMethodCallAction<TYPE, RESULT>>(method.Name);
        }

        public IMethodCallAction<TYPE, ARG, RESULT> MethodCall<ARG, RESULT>(Expression<Func<TYPE, ARG, RESULT>> methodExpression)
        {
            var method = Type<TYPE>.GetFuncMethod(methodExpression);

            return actionManger.GetAction<IMethodCallAction<TYPE, ARG, RESULT>>(method.Name);
        }

        public IMethodCallAction<TYPE, ARG1, ARG2, RESULT> MethodCall<ARG1, ARG2, RESULT>(Expression<Func<TYPE, ARG1, ARG2, RESULT>> methodExpression)
        {
            var method = Type<TYPE>.GetFuncMethod(methodExpression);

            return actionManger.GetAction<IMethodCallAction<TYPE, ARG1, ARG2, RESULT>>(method.Name);
        }

        public IMethodCallAction<TYPE, ARG1, ARG2, ARG3, RESULT> MethodCall<ARG1, ARG2, ARG3, RESULT>(Expression<Func<TYPE, ARG1, ARG2, ARG3, RESULT>> methodExpression)
        {
            var method = Type<TYPE>.GetFuncMethod(methodExpression);

            return actionManger.GetAction<IMethodCallAction<TYPE, ARG1, ARG2, ARG3, RESULT>>(method.Name);
        }

        /// <summary>
        /// Action overloads use GetActionMethod instead, and the requested interface carries bool
        /// as RESULT because the called method returns nothing.
        /// </summary>
        public IMethodCallAction<TYPE, bool> MethodCall(Expression<Action<TYPE>> methodExpression)
        {
            var method = Type<TYPE>.GetActionMethod(methodExpression);

            return actionManger.GetAction<IMethodCallAction<TYPE, bool>>(method.Name);
        }

        public IMethodCallAction<TYPE, ARG, bool> MethodCall<ARG>(Expression<Action<TYPE, ARG>> methodExpression)
        {
            var method = Type<TYPE>.GetActionMethod(methodExpression);

            return actionManger.GetAction<IMethodCallAction<TYPE, ARG, bool>>(method.Name);
        }

        public IMethodCallAction<TYPE, ARG1, ARG2, bool> MethodCall<ARG1, ARG2>(Expression<Action<TYPE, ARG1, ARG2>> methodExpression)
        {
            var method = Type<TYPE>.GetActionMethod(methodExpression);

            return actionManger.GetAction<IMethodCallAction<TYPE, ARG1, ARG2, bool>>(method.Name);
        }

        public IMethodCallAction<TYPE, ARG1, ARG2, ARG3, bool> MethodCall<ARG1, ARG2, ARG3>(Expression<Action<TYPE, ARG1, ARG2, ARG3>> methodExpression)
        {
            var method = Type<TYPE>.GetActionMethod(methodExpression);

            return actionManger.GetAction<IMethodCallAction<TYPE, ARG1, ARG2, ARG3, bool>>(method.Name);
        }
    }
}
