/*
 * Builds a ComplexComparer<T> from the registered comparer rules of one context, adding them in
 * dependency order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace SolmeTix.Utils
{
    [Export(typeof(IComplexComparerProvider))]
    class ComplexComparerProvider : IComplexComparerProvider
    {
        public IComparer<T> CreateComparer<T>(string context, bool _areUncomparableEqual, bool _continueIfEqual)
        {
            // A rule is kept only if its Context string equals the one asked for and it is a
            // ComparerRule<T> for this exact T; SolveDependencies then orders the kept rules
            // before the cast.
            IEnumerable<ComparerRule<T>> rules = Type<IComparerRule>.GetAllInstances().Where(x => 
            {
                if (x.Context != context) return false;
                if ((x as ComparerRule<T>) == null) return false; 
                return true;

            }).SolveDependencies().Cast<ComparerRule<T>>();

            ComplexComparer<T> result = new ComplexComparer<T>(_areUncomparableEqual, _continueIfEqual);
            foreach (ComparerRule<T> r in rules)
            {
                result.AddRule(r);
            }
            return result;
        }
    }
}
