using System;
using System.Collections.Generic;
using System.Linq;
using SolmeTix.Utils;

class PriorityDependencySolver : IDependencySolver
{
	public IEnumerable<T> Solve<T>(IEnumerable<T> items, Func<T, string> getItemName)
	{
		// Sorted ascending by priority; items without IPriorityOrdered count as 0, ties keep their
		// input order.
		return items.OrderBy(x => (x is IPriorityOrdered) ? ((IPriorityOrdered)x).Priority : 0).ToList();
	}
}
