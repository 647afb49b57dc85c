/*
 * Holds the owner and the new value of a property assignment, and exposes both through ITuple as
 * Items[0] and Items[1].
 */
using SolmeTix.Utils;

namespace SolmeTix.Actions.PropertyAccess
{
    public class SetPropertyActionArgs<TYPE, PROPERTY> : ITuple
    {
        public readonly TYPE Owner;
        public readonly PROPERTY Value;

        public SetPropertyActionArgs(TYPE owner, PROPERTY value)
        {
            Owner = owner;
            Value = value;
        }

        public object[] Items
        {
            // A new array is built on every read, so writing into it leaves the fields untouched.
            get { return new object[] { Owner, Value }; }
        }
    }
}
