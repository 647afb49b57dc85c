/*
 * Static front that forwards each call to the IContentBuilderService obtained from Type<T>.
 * BuildAll is marked obsolete in favour of Build.
 */
using System;
using System.Collections.Generic;

namespace SolmeTix.Utils
{
	public static class ContentBuilderService
	{
		private static IContentBuilderService Service
		{
			get
			{
				return Type<IContentBuilderService>.GetInstance();
			}
		}		

		[Obsolete( "Используйте метод Build" )]
		public static void BuildAll( string key, 
			object node, object args )
		{
			// args becomes a one-element array, so a null args is passed as [null] rather than as
			// an empty list.
			Service.Build(key, node, new[]{args});
		}

		/// <summary>
		/// Each call resolves IContentBuilderService again through Type&lt;T&gt;.
		/// </summary>
		public static void Build( string context, object node, params object[] args )
		{
			Service.Build(context, node, args);
		}

		public static object Create(string context, Type resultType, params object[] args)
		{
			return Service.Create(context, resultType, args);
		}

		public static IEnumerable<object> GetOrderedBuilders(string context)
		{
			return Service.GetOrderedBuilders(context);
		}
	}
}
