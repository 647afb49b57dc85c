/*
 * Fluent base for member builders, typed by the derived class so that every modifier returns that
 * class and a chain keeps its methods. Each modifier has an If form that does nothing on false and
 * calls the derived Set method on true.
 */
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Helpers
{
    public abstract class MemberBase<T>
        where T : MemberBase<T>
    {
        protected string Name
        {
            get;
            set;
        }

        public MemberBase(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Each (T)this cast assumes the instance really is a T; a subclass that names another type
        /// as T throws InvalidCastException when it chains.
        /// </summary>
        public T Static()
        {
            return StaticIf(true);
        }
        
        public T StaticIf(bool condition)
        {
            // A false condition leaves earlier modifiers in place; it never undoes them.
            if (!condition)
                return (T) this;
            SetStatic();
            return (T) this;
        }

        protected abstract void SetStatic();

        public T Public()
        {
            return PublicIf(true);
        }

        public T PublicIf(bool condition)
        {
            if (!condition)
                return (T) this;
            SetPublic();
            return (T) this;
        }

        protected abstract void SetPublic();

        public T Private()
        {
            return PrivateIf(true);
        }

        public T PrivateIf(bool condition)
        {
            if (!condition)
                return (T) this;
            SetPrivate();
            return (T) this;
        }

        protected abstract void SetPrivate();

        public T Internal()
        {
            return InternalIf(true);
        }

        public T InternalIf(bool condition)
        {
            if (!condition)
                return (T) this;
            SetInternal();
            return (T) this;
        }

        protected abstract void SetInternal();

        public T Protected()
        {
            return ProtectedIf(true);
        }

        public T ProtectedIf(bool condition)
        {
            if (!condition)
                return (T) this;
            SetProtected();
            return (T) this;
        }

        protected abstract void SetProtected();

        public T Named(string name)
        {
	        // Renaming goes through Guard.Null first, whereas the constructor stores the name as
	        // given.
	        Guard.Null(() => name);
			Name = name;
            return (T) this;
        }
    }
}
