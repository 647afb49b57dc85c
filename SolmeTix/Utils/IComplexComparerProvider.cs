using System.Collections.Generic;
using System.Dynamic;

namespace SolmeTix.Utils
{
    //Provides instance <see cref="IComparer`1"/> that compares the context instances
    //dynamically invoke methods of the Registered rules.
    public interface IComplexComparerProvider
    {
        /// <summary>
        /// Factory. Create comparer <see cref="IComparer{T,DynamicOpinion}"/> with dynamic invoke methods for <see cref="IComparerRule"/> and context.
        /// </summary>
        /// <typeparam name="T">Type compare objects.</typeparam>
        /// <param name="context">The context of comparison.</param>
        /// <param name="_areUncomparableEqual">if set to <c>true</c> equal objects can not compare.</param>
        /// <param name="_continueIfEqual">if set to <c>true</c> then continue at any level not compare.</param>
        /// <returns>The instance <see cref="IComparer{T,DynamicOpinion}"/> that compares the context instances</returns>
        IComparer<T> CreateComparer<T>(string context, bool _areUncomparableEqual, bool _continueIfEqual);
    }
}
