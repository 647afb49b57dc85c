/*
 * MEF-exported solver that picks an ordering strategy from the items' interfaces and hands the
 * work to it. Any IDependencyOrdered item selects the mixed solver; otherwise any IPriorityOrdered
 * item selects priority sorting; otherwise the items come back unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using SolmeTix.Utils;

[Export(typeof(IDependencySolver))]
class DependencySolver : IDependencySolver
{
	private static readonly IDependencySolver _emptySolver = new EmptyDependencySolver();
	private static readonly IDependencySolver _byPrioritySolver = new PriorityDependencySolver();
	private static readonly IDependencySolver _mixedSolver = new MixedDependencySolver();
	
	public IEnumerable<T> Solve<T>(IEnumerable<T> items, Func<T, string> getItemName)
	{
		return GetSolver(items).Solve(items, getItemName);
	}

	private IDependencySolver GetSolver<T>(IEnumerable<T> items)
	{
		var result = _emptySolver;
		foreach(var item in items)
		{
			// The loop stops at the first IDependencyOrdered item, and items is enumerated here
			// and again by the chosen solver.
			if (item is IDependencyOrdered)
			{
				return _mixedSolver;
			}

			if (item is IPriorityOrdered)
			{
				result = _byPrioritySolver;
			}
		}

		return result;
	}

	private class EmptyDependencySolver : IDependencySolver
	{
		public IEnumerable<T> Solve<T>(IEnumerable<T> items, Func<T, string> getItemName)
		{
			return items;
		}
	}
}
