/*
 * Wraps a typed setter delegate and its PropertyInfo as an executable action that takes owner and
 * value arguments. The name and attributes come from the PropertyInfo.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using SolmeTix.Utils;

namespace SolmeTix.Actions.PropertyAccess
{
	internal class SetPropertyAction<TYPE, PROPERTY> : ExecutableAction<SetPropertyActionArgs<TYPE, PROPERTY>, bool>, ISetPropertyAction<TYPE, PROPERTY>
	{
		public SetPropertyAction(Action<TYPE, PROPERTY> setter, PropertyInfo property)
		{
			// A null setter or property is rejected at construction, so later members can use both
			// without checks.
			Guard.Null(() => setter);
			Guard.Null(() => property);

			coreSetter = setter;
			Property = property;
		}

		private readonly Action<TYPE, PROPERTY> coreSetter;
		public readonly PropertyInfo Property;

		protected override bool ExecuteCore(SetPropertyActionArgs<TYPE, PROPERTY> args)
		{
			coreSetter(args.Owner, args.Value);
			// The setter has no result, so success is reported as true whenever it returns without
			// throwing.
			return true;
		}

		/// <summary>
		/// This calls the setter directly rather than through the base ExecutableAction path.
		/// </summary>
		public void SetValueCore(TYPE owner, PROPERTY value)
		{
			coreSetter(owner, value);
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
                return this.Property.GetCustomAttributes(true).Cast<Attribute>();
            }
        }
	}
}
