/*
 * Holds proxy configuration: a base type, defaulting to object, and an ordered set of aspect
 * types.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Configuration
{
    public sealed class ProxyConfigParam : ProxyConfigParameter
    {
        private readonly OrderedSet<Type> _aspects = new OrderedSet<Type>();

        public ProxyConfigParam()
        {
            BaseType = typeof(object);
        }

        public Type BaseType { get; set; }

        /// <summary>
        /// Returned through an iterator, so callers get a read-only view rather than the set
        /// itself; it is evaluated lazily on each enumeration.
        /// </summary>
        public IEnumerable<Type> Aspects
        {
            get
            {
                foreach (var aspect in _aspects)
                    yield return aspect;
            }
        }

        public void AddAspect(Type aspectType)
        {
            Guard.Null(() => aspectType);

            if (aspectType.IsGenericTypeDefinition)
            {
                // An open generic aspect is closed over the owner's generated type, so removing it
                // later needs the closed type; one with other than one type parameter makes
                // MakeGenericType throw ArgumentException.
                aspectType = aspectType.MakeGenericType(Owner.GeneratedType);
            }

            _aspects.Add(aspectType);
        }

        public void RemoveAspect(Type aspectType)
        {
            Guard.Null(() => aspectType);

            _aspects.Remove(aspectType);
        }

        public void ClearAspects()
        {
            _aspects.Clear();
        }
    }
}
