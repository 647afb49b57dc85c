using System;
using System.Collections.Generic;
using SolmeTix.Utils;

class PriorityDependencySolver : IDependencySolver
{
	public IEnumerable<T> Solve<T>(IEnumerable<T> items, Func<T, string> getItemName)
	{
		var result = new List<T>(items);
		// Sorted ascending by priority; items without IPriorityOrdered count as 0, ties broken by
		// hash code.
		result.Sort((x, y) =>
		{			
			var xPriority = (x is IPriorityOrdered )? ((IPriorityOrdered)x).Priority : 0;
			var yPriority = (y is IPriorityOrdered) ? ((IPriorityOrdered)y).Priority : 0;
			var priorityResult = xPriority.CompareTo(yPriority);
			if (priorityResult != 0)
			{
				return priorityResult;
			}

			return x.GetHashCode().CompareTo(y.GetHashCode());
		});

		return result;
	}
}
