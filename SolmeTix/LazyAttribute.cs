/*
 * Marks a property as lazy or not. The parameterless form means lazy, and the flag cannot change
 * after construction.
 */
using System;

namespace SolmeTix {
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public class LazyAttribute : Attribute {
        public LazyAttribute()
            : this(true) {
        }

        public LazyAttribute(bool isLazy) {
            IsLazy = isLazy;
        }

        public bool IsLazy {
            get;
            private set;
        }
    }
}
