/*
 * Event arguments that carry one value of type T, set in the constructor and read only through
 * Value.
 */
using System;

namespace SolmeTix.Events
{
    public class DataEventArgs<T>: EventArgs
    {
        private readonly T _value;

        public DataEventArgs(T value)
        {
            _value = value;
        }

        public T Value
        {
            get { return _value; }
        }
    }
}
