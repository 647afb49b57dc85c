/*
 * Base class for builders that take part in ordering. It gives a default priority of 0 and empty
 * RunsBefore and RunsAfter lists of types, and it implements IDependencyOrdered by reporting full
 * type names. Those names match the fallback names that BaseBuildPart uses, so a type listed here
 * refers to that builder.
 */
using System;
using System.Collections.Generic;

namespace SolmeTix.Utils
{
    public abstract class ContentBuilder : IPriorityOrdered, IDependencyOrdered
    {
        public abstract string Context { get; }

        public virtual int Priority
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Explicit, so subclasses cannot change the name: it is always the runtime type's full
        /// name.
        /// </summary>
        string IDependencyOrdered.Name
        {
            get { return GetType().FullName; }
        }

        public virtual IEnumerable<Type> RunsBefore
        {
            get { yield break; }
        }

        public virtual IEnumerable<Type> RunsAfter
        {
            get { yield break; }
        }

        /// <summary>
        /// The names are produced lazily, so an override of RunsBefore is read each time this
        /// sequence is enumerated.
        /// </summary>
        IEnumerable<string> IDependencyOrdered.RunsBefore
        {
            get 
            {
                foreach (var type in RunsBefore)
                {
                    yield return type.FullName;
                }
            }
        }

        IEnumerable<string> IDependencyOrdered.RunsAfter
        {
            get 
            {
                foreach (var type in RunsAfter)
                {
                    yield return type.FullName;
                }
            }
        }
    }
}
