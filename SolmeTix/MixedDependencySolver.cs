/*
 * Puts items in run order using their declared run-before and run-after names and their
 * priorities, then expands each ordered name back into the items that carry it. Solve registers
 * every distinct name in the inner Solver, adds edges from IDependencyOrdered declarations, then
 * adds edges between priority groups, and finally asks Solver for an order. Solver keeps, for each
 * name, the names that must follow it, and throws on a cycle or on a name never registered as an
 * item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolmeTix.Utils;

internal class MixedDependencySolver : IDependencySolver
{
    public IEnumerable<T> Solve<T>(IEnumerable<T> items, Func<T, string> getItemName)
    {
        // Items sharing a name (e.g. two of one type) are kept together under that name.
        var map = items.ToLookup(x => getItemName(x));

        var solver = new Solver();

        // Every distinct name becomes a known item; only names added here count as existing when
        // Solver.Solve checks for unknown dependencies.
        map.Select(x => x.Key).OrderBy(x => x).ForEach(x => solver.AddItem(x));

        foreach (var item in items)
        {
            var ordered = item as IDependencyOrdered;
            if (ordered != null)
            {
                // Each RunsAfter name is placed before this item and each RunsBefore name after
                // it; the item's own Name is used here, not getItemName.
                foreach (var dependency in ordered.RunsAfter)
                {
                    solver.AddDependency(ordered.Name, dependency);
                }
                foreach (var dependency in ordered.RunsBefore)
                {
                    solver.AddDependency(dependency, ordered.Name);
                }
            }
        }

        {
            // One entry per item, so a repeated name appears once per item; items without
            // IPriorityOrdered get priority 0.
            var prioritized = new List<Pair<string, int>>(items.Select(x =>
            {
                var name = getItemName(x);
                var priority = (x as IPriorityOrdered != null) ? ((IPriorityOrdered)x).Priority : 0;
                return new Pair<string, int>(name, priority);

            }));

            // Ascending priority with ties broken by name, so lower numbers end up running
            // earlier.
            prioritized.Sort((x, y) =>
            {
                int priorityComparison = x.Item2.CompareTo(y.Item2);
                if (priorityComparison != 0)
                {
                    return priorityComparison;
                }

                return x.Item1.CompareTo(y.Item1);
            });


            if (prioritized.Count > 1)
            {
                int prevIndex = 0;
                for (int i = 1; i < prioritized.Count; i++)
                {
                    // When the priority changes at i, every entry of that new group is made to
                    // follow every entry before it; prevIndex then marks the group's last entry
                    // for the next comparison.
                    if (prioritized[prevIndex].Item2 != prioritized[i].Item2)
                    {
                        int prev = i;
                        int prevPriority = prioritized[i].Item2;
                        for (i = prev; (i < prioritized.Count) && (prevPriority == prioritized[i].Item2); i++)
                        {
                            for (int j = 0; j < prev; j++)
                            {
                                // If either side has priority 0, the edge is skipped when a chain
                                // already makes the later item precede the earlier one, so
                                // declarations override priority; two nonzero priorities always
                                // get the edge. E.g. A(-1), B(0), C(5): B and C follow A, and C
                                // follows B unless B is declared to run after C.
                                if ((prioritized[i].Item2 != 0 && prioritized[j].Item2 != 0) ||
                                    !solver.ConatinsDependency(prioritized[j].Item1, prioritized[i].Item1))
                                {
                                    solver.AddDependency(prioritized[i].Item1, prioritized[j].Item1);
                                }

                            }
                        }
                        // Steps back onto the group's last entry because the outer loop's i++
                        // moves past it.
                        i--;
                        prevIndex = i;
                    }
                }
            }

            // Each ordered name expands to all items sharing it.
            return solver.Solve().SelectMany(x => map[x]).ToArray();
        }
    }

    private class Solver
    {
        /// <summary>
        /// Key is a name; its list holds the names that must run after it.
        /// </summary>
        private readonly
            ListDictionary<string, string> dependencyMatrix = new ListDictionary<string, string>();

        /// <summary>
        /// Holds only names from AddItem; names met solely through AddDependency are missing here,
        /// which Solve detects by count.
        /// </summary>
        private readonly List<string> knownModules = new List<string>();

        public void AddItem(string name)
        {
            Guard.Null(() => name);
            AddToDependencyMatrix(name);
            AddToKnownModules(name);
        }

        /// <summary>
        /// Makes item run before dependentItem by listing dependentItem under item; a new item
        /// becomes a key but not a known module.
        /// </summary>
        public void AddDependency(string dependentItem, string item)
        {
            AddToDependencyMatrix(item);
            dependencyMatrix.Add(item, dependentItem);
        }

        /// <summary>
        /// Walks the dependency chain recursively, each name once, so a cycle already in the matrix
        /// is left for Solve to refuse.
        /// </summary>
        public bool ConatinsDependency(string dependentItem, string item, HashSet<string> visited = null)
        {
            // A name with no key yields false; true means dependentItem is reachable from item
            // through follower lists, so item already has to precede it.
            var dependencies = dependencyMatrix.FindOrDefault(item);
            visited = visited ?? new HashSet<string>();
            if (dependencies == null || !visited.Add(item))
            {
                return false;
            }

            foreach (var dependency in dependencies)
            {
                if (dependency.Equals(dependentItem))
                {
                    return true;
                }
            }

            foreach (var dependency in dependencies)
            {
                if (ConatinsDependency(dependentItem, dependency, visited))
                {
                    return true;
                }
            }

            return false;
        }

        private void AddToDependencyMatrix(string item)
        {
            if (!dependencyMatrix.ContainsKey(item))
            {
                dependencyMatrix.Add(item);
            }
        }

        private void AddToKnownModules(string item)
        {
            if (!knownModules.Contains(item))
            {
                knownModules.Add(item);
            }
        }

        public string[] Solve()
        {
            var result = new List<string>();

            // Each round appends names whose followers are all placed; an empty round with names
            // left means a cycle.
            while (result.Count < dependencyMatrix.Count)
            {
                var leaves = FindLeaves(result);

                if (leaves.Count == 0 && result.Count < dependencyMatrix.Count)
                {
                    throw new Exception("Обнаружена циклическая зависимость.");
                }

                result.AddRange(leaves);
            }

            // Followers are collected before their predecessors, so reversing gives run order:
            // A:[B], B:[] yields B then A, returned as A, B.
            result.Reverse();

            // More placed names than AddItem registered means a dependency named an item that does
            // not exist.
            if (result.Count > knownModules.Count)
            {
                throw new Exception("Обнаружена зависимость от несуществующего объекта.");
            }

            return result.ToArray();
        }

        private List<string> FindLeaves(List<string> skip)
        {
            var leaves = new List<string>();

            // A key is a leaf once none of its followers remains outside skip; keys already in
            // skip are passed over.
            foreach (var leaf in dependencyMatrix.Keys)
            {
                if (!skip.Contains(leaf))
                {
                    int dependencyCount = 0;
                    foreach (var dependency in dependencyMatrix[leaf])
                    {
                        if (!skip.Contains(dependency))
                        {
                            dependencyCount++;
                        }
                    }

                    if (dependencyCount == 0)
                    {
                        leaves.Add(leaf);
                    }

                }
            }

            return leaves;
        }
    }
}
