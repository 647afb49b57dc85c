/*
 * Base adapter that wraps a builder or factory object so callers can treat it as an IBuildPart.
 * IsValidArgumentTypes compares requested argument and result types with the ArgumentTypes and
 * ResultType declared by the subclass. The ordering properties read priority and dependency data
 * from the wrapped object when it implements IPriorityOrdered or IDependencyOrdered, and fall back
 * to defaults otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolmeTix.Utils
{
    public abstract class BaseBuildPart : IBuildPart, IWrapper
    {
        public BaseBuildPart(object instance)
        {
            Instance = instance;
        }

        /// <summary>
        /// The result type is checked first, then the argument count, then each argument in order.
        /// The first mismatch returns false. A requested null result type matches only a part whose
        /// ResultType is also null.
        /// </summary>
        public bool IsValidArgumentTypes(Type[] argsTypes, Type resultType)
        {
            // Результат функции
            if (!IsCompatibleTypes(resultType, ResultType, false))
            {
                return false;
            }

            // Количество аргументов
            if (argsTypes.Length != ArgumentTypes.Length)
            {
                return false;
            }

            // Аргументы функции
            for (var i = 0; i < argsTypes.Length; i++)
            {
                if (!IsCompatibleTypes(ArgumentTypes[i], argsTypes[i], true))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The Is extension, called on type2 with type1, decides compatibility. When only type2 is
        /// null, it is treated as an unknown type: for arguments (compatibleIfNull true) it fits a
        /// reference type or Nullable&lt;&gt;, so string passes and int fails; for results it never
        /// fits.
        /// </summary>
        private bool IsCompatibleTypes(Type type1, Type type2, bool compatibleIfNull)
        {
            if (type1 == null && type2 == null)
                return true;
            if (type1 == null)
                return false;
            // When type1 is null and type2 is not, the check has already returned false above, so
            // here type1 is always non-null.
            if (type2 == null)
            {
                return compatibleIfNull
                    ? (!type1.IsValueType || type1.Is(typeof(Nullable<>)))
                    : false;
            }
            return type2.Is(type1);
        }

        public abstract bool CanBuild(object arg1, object arg2, object arg3, object[] args);
        public abstract object Build(object arg1, object arg2, object arg3, object[] args);
        public abstract string Context
        {
            get;
        }

        protected object Instance { get; private set; }

        protected abstract Type ResultType { get; }
        protected abstract Type[] ArgumentTypes { get; }

        /// <summary>
        /// Parts whose wrapped object does not implement IPriorityOrdered all get priority 0.
        /// </summary>
        public int Priority
        {
            get 
            {
                var priorityOrdered = Instance as IPriorityOrdered;
                return priorityOrdered == null ? 0 : priorityOrdered.Priority;
            }
        }

        /// <summary>
        /// The full type name is used both when the object is not dependency-ordered and when it
        /// gives a null Name.
        /// </summary>
        public string Name
        {
            get 
            {
                var dependencyOrdered = Instance as IDependencyOrdered;
                var name = dependencyOrdered == null ? null : dependencyOrdered.Name;
                return name ?? Instance.GetType().FullName;
            }
        }

        /// <summary>
        /// Objects that are not dependency-ordered declare no constraints, so an empty sequence
        /// comes back, never null.
        /// </summary>
        public IEnumerable<string> RunsBefore
        {
            get 
            {
                var dependencyOrdered = Instance as IDependencyOrdered;
                if (dependencyOrdered == null)
                {
                    return Enumerable.Empty<string>();
                }
                return dependencyOrdered.RunsBefore;
            }
        }

        public IEnumerable<string> RunsAfter
        {
            get 
            {
                var dependencyOrdered = Instance as IDependencyOrdered;
                if (dependencyOrdered == null)
                {
                    return Enumerable.Empty<string>();
                }
                return dependencyOrdered.RunsAfter;
            }
        }

        object IWrapper.Instance
        {
            get { return Instance; }
        }
    }
}
