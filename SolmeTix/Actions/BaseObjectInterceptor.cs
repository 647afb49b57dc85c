/*
 * Keeps named interceptors with priorities for one intercepted member. Adding under an existing
 * name replaces that entry. Each add, and each remove that finds the name, calls Recreate so the
 * subclass rebuilds its chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolmeTix.Utils;

namespace SolmeTix.Actions
{
	abstract class BaseObjectInterceptor
	{
		private Dictionary<string, InterceptorInfo> _interceptors =
			new Dictionary<string, InterceptorInfo>();

		protected abstract void Recreate();


		public void AddInterceptor(object interceptor, string name, int priority)
		{
			_interceptors[name] = new InterceptorInfo { Name = name, Interceptor = interceptor, Priority = priority };
			Recreate();
		}

		public void RemoveInterceptor(string name)
		{
			if (_interceptors.TryRemove(name))
				Recreate();
		}

		protected InterceptorInfo[] OrderedInterceptors
		{
			get
			{
				InterceptorInfo[] infos = _interceptors.Values.ToArray();
				// Orders by ascending priority first. Ties are broken by name, so equal priorities
				// still give a stable order.
				Array.Sort(infos, (x, y) =>
				{
					int res = x.Priority.CompareTo(y.Priority);
					if(res != 0)
						return res;
					return x.Name.CompareTo(y.Name);
				});
				return infos;
			}
		}

		public IEnumerable<string> GetOrderedInterceptors()
		{
			return OrderedInterceptors.Select(x => x.Name);
		}
	}
}
