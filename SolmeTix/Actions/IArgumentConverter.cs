/*
 * TryConvert reports whether a FROM value converted to TO; the extensible form accepts added
 * converters, and IPairConverter builds a Pair from a FROM value.
 */
using System;
using SolmeTix.Utils;

namespace SolmeTix.Actions
{
    public interface IExtentableArgumentConverter : IArgumentConverter
    {
        void AddConverter(IArgumentConverter converter);
    }

    public interface IArgumentConverter
    {
        bool TryConvert<FROM, TO>(FROM args, out TO result);
    }

    interface IPairConverter<A1, A2, FROM>
    {
        Pair<A1, A2> Convert(FROM args);
    }

    
}
