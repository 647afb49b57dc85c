/*
 * Converts an argument to another type, by a plain cast when the source type is assignable and
 * otherwise by asking registered converters in the order they were added, where the first success
 * wins.
 */
using System;
using SolmeTix.Utils;

namespace SolmeTix.Actions
{
	public class ExtentableArgumentConverterImpl : IExtentableArgumentConverter
	{
		private IArgumentConverter[] converters = new IArgumentConverter[0];

		private static class ArgumentsChecker<X, Y>
		{
			/// <summary>
			/// Computed once per type pair. For example, FROM string with TO object gives true, and
			/// the argument is returned unchanged.
			/// </summary>
			public static readonly bool XisY = typeof(Y).IsAssignableFrom(typeof(X));
		}

		public bool TryConvert<FROM, TO>(FROM args, out TO result)
		{
			if (ArgumentsChecker<FROM, TO>.XisY)
			{
				result = (TO)(object)args;
				return true;
			}

			for (var i = 0; i < converters.Length; i++)
				if (converters[i].TryConvert(args, out result))
					return true;
			result = default(TO);
			return false;
		}

		public void AddConverter(IArgumentConverter converter)
		{
			Guard.Null(() => converter);
			// The array is replaced, not grown in place, and the new converter is always tried
			// last.
			var newArr = new IArgumentConverter[converters.Length + 1];
			Array.Copy(converters, newArr, converters.Length);
			newArr[converters.Length] = converter;
			converters = newArr;
		}
	}

}
