/*
 * Static entry point that builds IComparer instances by passing the context string and both flags
 * to the IComplexComparerProvider reached through _provider.Value. The one-argument overload
 * passes false for both flags.
 */
using System.Collections.Generic;

namespace System
{
    public static class ComplexComparer
    {
        public static IComparer<T> CreateComparer<T>(string context)
        {
            return CreateComparer<T>(context, false, false);
        }

        public static IComparer<T> CreateComparer<T>(string context, bool _areUncomparableEqual, bool _continueIfEqual)
        {
            return _provider.Value.CreateComparer<T>(context, _areUncomparableEqual, _continueIfEqual);
        }

        #region _provider

        private static readonly SystemService<SolmeTix.Utils.IComplexComparerProvider> _provider =
            new SystemService<SolmeTix.Utils.IComplexComparerProvider>();

        #endregion
    }
}
