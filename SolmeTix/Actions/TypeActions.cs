/*
 * Entry points for building actions and interceptor registrations from lambda expressions.
 * TypeActions<TYPE> forwards each static call to a single facade per TYPE, taken from
 * ActionManager.Current. ObjectActions<TYPE> holds one instance and turns a property or method
 * expression into its member name. It then creates a registrator bound to that instance and name.
 * The non-generic ObjectActions.For is the usual way to create one.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using SolmeTix.Actions.Collections;
using SolmeTix.Actions.CustomActions;
using SolmeTix.Actions.PropertyAccess;

namespace SolmeTix.Actions
{
    public static class TypeActions<TYPE>
    {
        #region MethodCall

        /// <summary>
        /// The Action-expression overloads describe void methods, yet they return method-call
        /// actions typed with bool as RESULT. Each overload only forwards to the facade.
        /// </summary>
        public static IMethodCallAction<TYPE, ARG, bool> MethodCall<ARG>(Expression<Action<TYPE, ARG>> methodExpression) { return _facade.MethodCall(methodExpression); }
        public static IMethodCallAction<TYPE, ARG1, ARG2, ARG3, bool> MethodCall<ARG1, ARG2, ARG3>(Expression<Action<TYPE, ARG1, ARG2, ARG3>> methodExpression) { return _facade.MethodCall(methodExpression); }
        public static IMethodCallAction<TYPE, ARG1, ARG2, bool> MethodCall<ARG1, ARG2>(Expression<Action<TYPE, ARG1, ARG2>> methodExpression) { return _facade.MethodCall(methodExpression); }
        public static IMethodCallAction<TYPE, bool> MethodCall(Expression<Action<TYPE>> methodExpression) { return _facade.MethodCall(methodExpression); }

        public static IMethodCallAction<TYPE, ARG1, ARG2, ARG3, RESULT> MethodCall<ARG1, ARG2, ARG3, RESULT>(Expression<Func<TYPE, ARG1, ARG2, ARG3, RESULT>> methodExpression) { return _facade.MethodCall(methodExpression); }
        public static IMethodCallAction<TYPE, ARG1, ARG2, RESULT> MethodCall<ARG1, ARG2, RESULT>(Expression<Func<TYPE, ARG1, ARG2, RESULT>> methodExpression) { return _facade.MethodCall(methodExpression); }
        public static IMethodCallAction<TYPE, ARG, RESULT> MethodCall<ARG, RESULT>(Expression<Func<TYPE, ARG, RESULT>> methodExpression) { return _facade.MethodCall(methodExpression); }
        public static IMethodCallAction<TYPE, RESULT> MethodCall<RESULT>(Expression<Func<TYPE, RESULT>> methodExpression) { return _facade.MethodCall(methodExpression); }

        #endregion

        #region PropertyCall

        public static IGetPropertyAction<TYPE, PROPERTY> GetProperty<PROPERTY>(Expression<Func<TYPE, PROPERTY>> propertyExpression) { return _facade.GetProperty(propertyExpression); }
        public static ISetPropertyAction<TYPE, PROPERTY> SetProperty<PROPERTY>(Expression<Func<TYPE, PROPERTY>> propertyExpression) { return _facade.SetProperty(propertyExpression); }

        #endregion

        #region CollectionChange

        /// <summary>
        /// The property expression must yield an IEnumerable&lt;ITEM&gt;. ITEM is inferred from it
        /// and fixes the item type of the returned action.
        /// </summary>
        public static IAddCollectionItemAction<TYPE, ITEM> AddItem<ITEM>(Expression<Func<TYPE, IEnumerable<ITEM>>> propertyExpression) { return _facade.AddItem(propertyExpression); }
        public static IRemoveCollectionItemAction<TYPE, ITEM> RemoveItem<ITEM>(Expression<Func<TYPE, IEnumerable<ITEM>>> propertyExpression) { return _facade.RemoveItem(propertyExpression); }

        #endregion

        /// <summary>
        /// Initialized when the type is first used and kept for the life of the AppDomain. A later
        /// change to ActionManager.Current is not seen by this closed TYPE.
        /// </summary>
        static TypeActionsFacade<TYPE> _facade = ActionManager.Current.ObjectActions<TYPE>();
    }

    /// <summary>
    /// Each member passes only the member's name to the registrator. Method overloads that differ
    /// only in parameters therefore yield the same name.
    /// </summary>
    public sealed class ObjectActions<TYPE>
    {
        TYPE _instance;

        public ObjectActions(TYPE instance)
        {
            this._instance = instance;
        }

        public PropertyInterceptorRegistrator<TYPE, PROPERTY> Property<PROPERTY>(
            Expression<Func<TYPE, PROPERTY>> property)
        {
            // Type<TYPE>.GetProperty extracts the PropertyInfo from the expression, and only its
            // Name is kept.
            return new PropertyInterceptorRegistrator<TYPE, PROPERTY>(_instance, Type<TYPE>.GetProperty(property).Name);
        }

        public FuncInterceptorRegistrator<TYPE, ARG, RESULT> MethodCall<ARG, RESULT>(
            Expression<Func<TYPE, ARG, RESULT>> methodExpression)
        {
            return new FuncInterceptorRegistrator<TYPE, ARG, RESULT>(_instance, Type<TYPE>.GetFuncMethod(methodExpression).Name);
        }

        public FuncInterceptorRegistrator<TYPE, RESULT> MethodCall<RESULT>(
            Expression<Func<TYPE, RESULT>> methodExpression)
        {
            return new FuncInterceptorRegistrator<TYPE, RESULT>(_instance, Type<TYPE>.GetFuncMethod(methodExpression).Name);
        }

        public ActionInterceptorRegistrator<TYPE, ARG> MethodCall<ARG>(
            Expression<Action<TYPE, ARG>> methodExpression)
        {
            return new ActionInterceptorRegistrator<TYPE, ARG>(_instance, Type<TYPE>.GetActionMethod(methodExpression).Name);
        }

        public ActionInterceptorRegistrator<TYPE> MethodCall(
            Expression<Action<TYPE>> methodExpression)
        {
            return new ActionInterceptorRegistrator<TYPE>(_instance, Type<TYPE>.GetActionMethod(methodExpression).Name);
        }
    }

    public static class ObjectActions
    {
        /// <summary>
        /// Lets TYPE be inferred from the argument, which calling the generic class constructor
        /// directly does not allow.
        /// </summary>
        public static ObjectActions<TYPE> For<TYPE>(TYPE instance)
        {
            return new SolmeTix.Actions.ObjectActions<TYPE>(instance);
        }
    }
}
