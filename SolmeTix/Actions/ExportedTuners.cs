/*
 * Provides four cached sets of action tuners, one for each action kind: property setters, property
 * getters, collection changes and custom actions. On first access, each property asks the
 * composition container for every exported IActionTuner. It keeps those whose type passes the Is
 * check against ActionTuner<> closed over the matching open action interface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using SolmeTix.Actions.Collections;
using SolmeTix.Actions.CustomActions;
using SolmeTix.Actions.PropertyAccess;
using SolmeTix.Utils;

namespace SolmeTix.Actions
{
	internal static class ExportedTuners
	{
		/// <summary>
		/// Each field stays null until its property is first read. ToArray then stores a
		/// materialized array, so later reads reuse it without querying the container again, even
		/// when that array is empty.
		/// </summary>
		private static IEnumerable<IActionTuner> _setPropertyTuners;
		private static IEnumerable<IActionTuner> _getPropertyTuners;
		private static IEnumerable<IActionTuner> _changeCollectionTuners;
		private static IEnumerable<IActionTuner> _methodCallTuners;

		public static IEnumerable<IActionTuner> SetPropertyTuners
		{
			get
			{
				if (_setPropertyTuners == null)
				{
					_setPropertyTuners = Type<CompositionContainer>.GetInstance()
						.GetExportedValues<IActionTuner>()
						.Where(x => x.GetType().Is(typeof(ActionTuner<>).MakeGenericType(typeof(ISetPropertyAction<,>))))
						.ToArray();
				}
				return _setPropertyTuners;
			}
		}

		public static IEnumerable<IActionTuner> GetPropertyTuners
		{
			get
			{
				if (_getPropertyTuners == null)
				{
					_getPropertyTuners = Type<CompositionContainer>.GetInstance()
						.GetExportedValues<IActionTuner>()
						.Where(x => x.GetType().Is(typeof(ActionTuner<>).MakeGenericType(typeof(IGetPropertyAction<,>))))
						.ToArray();
				}
				return _getPropertyTuners;
			}
		}

		public static IEnumerable<IActionTuner> ChangeCollectionTuners
		{
			get
			{
				if (_changeCollectionTuners == null)
				{
					_changeCollectionTuners = Type<CompositionContainer>.GetInstance()
						.GetExportedValues<IActionTuner>()
						.Where(x => x.GetType().Is(typeof(ActionTuner<>).MakeGenericType(typeof(IChangeCollectionAction<,>))))
						.ToArray();
				}
				return _changeCollectionTuners;
			}
		}

		public static IEnumerable<IActionTuner> MethodCallTuners
		{
			get
			{
				if (_methodCallTuners == null)
				{
					// Custom-action tuners are selected through ICustomAction<,>, which is what
					// the MethodCallTuners name refers to.
					_methodCallTuners = Type<CompositionContainer>.GetInstance()
						.GetExportedValues<IActionTuner>()
						.Where(x => x.GetType().Is(typeof(ActionTuner<>).MakeGenericType(typeof(ICustomAction<,>))))
						.ToArray();
				}
				return _methodCallTuners;
			}
		}
	}
}
