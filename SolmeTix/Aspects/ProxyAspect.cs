/*
 * Aspect that reports its type argument T as its base type, which
 * CollectionAssociationEndSyncronizer uses in place of the runtime type.
 */
using System;

namespace SolmeTix.Aspects
{
	public class ProxyAspect<T> : SimpleStaticAspect<T>, IProxy
	{
		System.Type IProxy.GetBaseType()
		{
			return _argumentType;
		}

		System.Type _argumentType = typeof(T);
	}
}
