using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SolmeTix;
using SolmeTix.Utils;

namespace System
{
    /// <typeparam name="TYPE">The type.</typeparam>
    public sealed class Type<TYPE>
    {
        /// <summary>
        /// Replaceable for the whole closed type: setting Type&lt;IFoo&gt;.InstanceProvider affects
        /// every later GetInstance call for IFoo, but not for other types.
        /// </summary>
        public static Func<string, TYPE> InstanceProvider = DefualtProvider;

        /// <summary>
        /// The activator for the null context. GetActivator(null) returns this instance, so a null
        /// key never reaches the dictionary.
        /// </summary>
        public static readonly Activator<TYPE> Create = new Activator<TYPE>(null);

        /// <summary>
        /// One dictionary per closed TYPE, guarded by _lock. It is only read or written inside
        /// GetActivator.
        /// </summary>
        private static readonly IDictionary<string, Activator<TYPE>> _namedActivators = new Dictionary<string, Activator<TYPE>>();
        private static readonly Threading.ReaderWriterLockSlim _lock = new Threading.ReaderWriterLockSlim();



        /// <summary>
        /// Prevents a default instance of the <see cref="Type{TYPE}"/> class from being created.
        /// </summary>
        private Type()
        {
            // Only the static members are meant to be used; even an instance made through
            // reflection fails here.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Defualts the provider.
        /// </summary>
        /// <param name="key">The key.</param>
        private static TYPE DefualtProvider(string key)
        {
            // Resolution goes through ServiceLocator.Current each time, so changing the current
            // locator takes effect on the next call.
            return ServiceLocator.Current.GetInstance<TYPE>(key);
        }

        #region Public Methods
        
        /// <summary>
        /// Gets the activator.
        /// </summary>
        /// <param name="activationContext">The activation context.</param>
        public static Activator<TYPE> GetActivator(string activationContext)
        {
            if (activationContext == null)
            {
                return Create;
            }

            // Only one thread at a time may hold an upgradeable read lock, so concurrent callers
            // with contexts queue here, even on a cache hit.
            _lock.EnterUpgradeableReadLock();
            try
            {
                Activator<TYPE> result;
                if (_namedActivators.TryGetValue(activationContext, out result))
                {
                    return result;
                }

                _lock.EnterWriteLock();
                try
                {
                    // Checked again under the write lock so that each context maps to exactly one
                    // activator. Dictionary.Add would throw on a duplicate key.
                    if (_namedActivators.TryGetValue(activationContext, out result))
                    {
                        return result;
                    }

                    result = new Activator<TYPE>(activationContext);
                    _namedActivators.Add(activationContext, result);
                }
                finally 
                {
                    _lock.ExitWriteLock();
                }

                // After the write lock is released, the activator is returned with the upgradeable
                // lock still held; the finally block below releases it.
                return result;
            }
            finally 
            {
                _lock.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Gets an instance.
        /// </summary>
        /// <returns>An instance of TYPE</returns>
        public static TYPE GetInstance()
        {
            // A null key asks the provider for the default, unnamed instance.
            return InstanceProvider(null);
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <param name="key">The key.</param>
        public static TYPE GetInstance(string key)
        {
            return InstanceProvider(key);
        }

        /// <summary>
        ///  Gets all instances.
        /// </summary>
        /// <returns>A collection of instances of TYPE</returns>
        public static IEnumerable<TYPE> GetAllInstances()
        {
            // Always goes through ServiceLocator.Current; a replaced InstanceProvider has no
            // effect here.
            return ServiceLocator.Current.GetAllInstances<TYPE>();
        }

        #endregion

        #region Reflection Members

        /// <summary>
        /// Gets the property.
        /// </summary>
        /// <param name="propertyExpression">The property expression.</param>
        public static PropertyInfo GetProperty(Expression<Func<TYPE, object>> propertyExpression)
        {
            return ReflectionHelper.GetProperty(propertyExpression);
        }

        /// <summary>
        /// Gets the property.
        /// </summary>
        /// <typeparam name="PROPERTY">The type of the property return value.</typeparam>
        /// <param name="propertyExpression">The property expression.</param>
        public static PropertyInfo GetProperty<PROPERTY>(Expression<Func<TYPE, PROPERTY>> propertyExpression)
        {
            return ReflectionHelper.GetProperty(propertyExpression);
        }

        /// <summary>
        /// Gets the property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public static PropertyInfo GetProperty(string propertyName)
        {
            // Type.GetProperty throws AmbiguousMatchException when more than one instance property
            // has this name, for example one hidden with new.
            return typeof(TYPE).GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Gets the method.
        /// </summary>
        /// <param name="methodExpression">The method expression.</param>
        public static MethodInfo GetMethod(Expression<Func<TYPE, object>> methodExpression)
        {
            return ReflectionHelper.GetMethod(methodExpression);
        }

        /// <summary>
        /// Gets the method.
        /// </summary>
        /// <param name="methodExpression">The method expression.</param>
        public static MethodInfo GetMethod(Expression<Action<TYPE>> methodExpression)
        {
            return ReflectionHelper.GetMethod(methodExpression);
        }

        /// <summary>
        /// Gets the member.
        /// </summary>
        /// <param name="memberExpression">The member expression.</param>
        public static MemberInfo GetMember(Expression<Func<TYPE, object>> memberExpression)
        {
            return ReflectionHelper.GetMember(memberExpression);
        }

        /// <summary>
        /// Gets the member.
        /// </summary>
        /// <typeparam name="MEMBER">The type of the property return value.</typeparam>
        /// <param name="memberExpression">The member expression.</param>
        public static MemberInfo GetMember<MEMBER>(Expression<Func<TYPE, MEMBER>> memberExpression)
        {
            return ReflectionHelper.GetMember(memberExpression);
        }

        /// <summary>
        /// Gets the member.
        /// </summary>
        /// <param name="memberName">Name of the member.</param>
        public static MemberInfo GetMember(string memberName)
        {
            // Returns only the first of several matches, such as method overloads. A name with no
            // match throws IndexOutOfRangeException.
            return (typeof(TYPE).GetMember(memberName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic))[0];
        }

        /// <summary>
        /// Gets the action method.
        /// </summary>
        /// <param name="methodExpression">The method expression.</param>
        /// <returns>The method member.</returns>
        public static MethodInfo GetActionMethod(Expression<Action<TYPE>> methodExpression)
        {
            return ReflectionHelper.GetActionMethod(methodExpression);
        }

        /// <summary>
        /// Gets the action method.
        /// </summary>
        /// <typeparam name="ARG">The type of the 1 arg.</typeparam>
        /// <param name="methodExpression">The method expression.</param>
        /// <returns>The method member.</returns>
        public static MethodInfo GetActionMethod<ARG>(Expression<Action<TYPE, ARG>> methodExpression)
        {
            return ReflectionHelper.GetActionMethod(methodExpression);
        }

        /// <summary>
        /// Gets the action method.
        /// </summary>
        /// <typeparam name="ARG1">The type of the 1 arg.</typeparam>
        /// <typeparam name="ARG2">The type of the 2 arg.</typeparam>
        /// <param name="methodExpression">The method expression.</param>
        /// <returns>The method member.</returns>
        public static MethodInfo GetActionMethod<ARG1, ARG2>(Expression<Action<TYPE, ARG1, ARG2>> methodExpression)
        {
            return ReflectionHelper.GetActionMethod(methodExpression);
        }

        /// <summary>
        /// Gets the action method.
        /// </summary>
        /// <typeparam name="ARG1">The type of the 1 arg.</typeparam>
        /// <typeparam name="ARG2">The type of the 2 arg.</typeparam>
        /// <typeparam name="ARG3">The type of the 3 arg.</typeparam>
        /// <param name="methodExpression">The method expression.</param>
        /// <returns>The method member.</returns>
        public static MethodInfo GetActionMethod<ARG1, ARG2, ARG3>(Expression<Action<TYPE, ARG1, ARG2, ARG3>> methodExpression)
        {
            return ReflectionHelper.GetActionMethod(methodExpression);
        }

        /// <summary>
        /// Gets the func method.
        /// </summary>
        /// <typeparam name="RESULT">The type of the T result.</typeparam>
        /// <param name="methodExpression">The method expression.</param>
        /// <returns>The method member.</returns>
        public static MethodInfo GetFuncMethod<RESULT>(Expression<Func<TYPE, RESULT>> methodExpression)
        {
            return ReflectionHelper.GetFuncMethod(methodExpression);
        }

        /// <summary>
        /// Gets the func method.
        /// </summary>
        /// <typeparam name="ARG">The type of the 1 arg.</typeparam>
        /// <typeparam name="RESULT">The type of the T result.</typeparam>
        /// <param name="methodExpression">The method expression.</param>
        /// <returns>The method member.</returns>
        public static MethodInfo GetFuncMethod<ARG, RESULT>(Expression<Func<TYPE, ARG, RESULT>> methodExpression)
        {
            return ReflectionHelper.GetFuncMethod(methodExpression);
        }

        /// <summary>
        /// Gets the func method.
        /// </summary>
        /// <typeparam name="ARG1">The type of the 1 arg.</typeparam>
        /// <typeparam name="ARG2">The type of the 2 arg.</typeparam>
        /// <typeparam name="RESULT">The type of the T result.</typeparam>
        /// <param name="methodExpression">The method expression.</param>
        /// <returns>The method member.</returns>
        public static MethodInfo GetFuncMethod<ARG1, ARG2, RESULT>(Expression<Func<TYPE, ARG1, ARG2, RESULT>> methodExpression)
        {
            return ReflectionHelper.GetFuncMethod(methodExpression);
        }

        /// <summary>
        /// Gets the func method.
        /// </summary>
        /// <typeparam name="ARG1">The type of the 1 arg.</typeparam>
        /// <typeparam name="ARG2">The type of the 2 arg.</typeparam>
        /// <typeparam name="ARG3">The type of the 3 arg.</typeparam>
        /// <typeparam name="RESULT">The type of the T result.</typeparam>
        /// <param name="methodExpression">The method expression.</param>
        /// <returns>The method member.</returns>
        public static MethodInfo GetFuncMethod<ARG1, ARG2, ARG3, RESULT>(Expression<Func<TYPE, ARG1, ARG2, ARG3, RESULT>> methodExpression)
        {
            return ReflectionHelper.GetFuncMethod(methodExpression);
        }

        #endregion
    }
}
