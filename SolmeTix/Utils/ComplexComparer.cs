/*
 * Compares two values by first running the registered rules in the order they were added, then
 * falling back to the values' own IComparable implementation. Two flags decide whether a rule's
 * zero ends the comparison and whether values that cannot be compared count as equal.
 */
using System;
using System.Collections.Generic;

namespace SolmeTix.Utils
{
  internal class ComplexComparer<T> : IComparer<T>
  {
    private readonly bool _areUncomparableEqual;
    private readonly bool _continueIfEqual;
    private event Func<T, T, Nullable<int>> OnCompare;

    public ComplexComparer( bool areUncomparableEqual, bool continueIfEqual )
    {
      _areUncomparableEqual = areUncomparableEqual;
      _continueIfEqual = continueIfEqual;
    }

    public ComplexComparer() : this( false, false )
    {
    }

    public int Compare( T x, T y )
    {
      if (!typeof (T).IsValueType)
      {
        if (ReferenceEquals( x, y ))
        {
          return 0;
        }
      }

      var isEqual = false;
      if (OnCompare != null)
      {
        foreach (Delegate method in OnCompare.GetInvocationList())
        {
          // A rule returns null to abstain, and any nonzero result decides the comparison
          // immediately.
          var result = (Nullable<int>)method.DynamicInvoke( x, y );
          if (result.HasValue)
          {
            if (result.Value != 0)
            {
              return result.Value;
            }

            if (!_continueIfEqual)
            {
              return 0;
            }

            isEqual = true;
          }
        }
      }

      // Reached when no rule decided, or when rules reported equality and _continueIfEqual is set;
      // in that case the IComparable result still overrides that equality.
      if (x is IComparable<T>)
      {
        return ((IComparable<T>)x).CompareTo( y );
      }

      if (x is IComparable)
      {
        return ((IComparable)x).CompareTo( y );
      }

      if (_areUncomparableEqual)
      {
        return 0;
      }

      if (isEqual)
      {
        return 0;
      }

      // Reached only when no rule reported equality, x is not comparable and _areUncomparableEqual
      // is false; for example, a null x with no rules ends here.
      throw new ArgumentException( "Non comparable items!" );
    }

    public void AddRule( ComparerRule<T> rule )
    {
      OnCompare += rule.Compare;
    }

    public void RemoveRule( ComparerRule<T> rule )
    {
      OnCompare -= rule.Compare;
    }
  }
}
