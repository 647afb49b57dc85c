/*
 * Wraps a typed getter delegate and its PropertyInfo as an executable action. ExecuteCore and
 * GetValueCore both call the same delegate, and the name and attributes are read from the
 * PropertyInfo.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

namespace SolmeTix.Actions.PropertyAccess
{
	internal class GetPropertyAction<TYPE, PROPERTY> : ExecutableAction<TYPE, PROPERTY>, IGetPropertyAction<TYPE, PROPERTY>
	{
		public GetPropertyAction(Func<TYPE, PROPERTY> getter, PropertyInfo property)
		{
			_coreGetter = getter;
			Property = property;
		}

		private readonly Func<TYPE, PROPERTY> _coreGetter;
		public readonly PropertyInfo Property;

		protected override PROPERTY ExecuteCore(TYPE owner)
		{
			return _coreGetter(owner);
		}

		/// <summary>
		/// This calls the delegate directly rather than through the base ExecutableAction path.
		/// </summary>
		public PROPERTY GetValueCore(TYPE owner)
		{
			return _coreGetter(owner);
		}
        public string PropertyName
        {
            get
            {
                return this.Property.Name;
            }
        }
        public IEnumerable<Attribute> PropertyAttributes
        {
            get
            {
                // Passing true also returns attributes inherited from base declarations.
                return this.Property.GetCustomAttributes(true).Cast<Attribute>();
            }
        }
	}
}
