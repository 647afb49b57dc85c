/*
 * Exposes an in-memory sequence as IQueryableEntities by wrapping it with AsQueryable and
 * forwarding enumeration, element type, expression and provider to that wrapper, so LINQ operators
 * run through the in-memory query provider.
 */
namespace SolmeTix.Entities {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using SolmeTix.Actions;


    public class QueryableEntities<T> : IQueryableEntities<T> {
        private IQueryable<T> _items;

        public QueryableEntities(IEnumerable<T> items) {
            // A null items throws here from AsQueryable.
            _items = items.AsQueryable();
        }

        /// <summary>
        /// The member expression is ignored and the same instance is returned.
        /// </summary>
        IQueryableEntities<T> IQueryableEntities<T>.With(Expression<Func<T, object>> member) {
            return this;
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator() {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return _items.GetEnumerator();
        }

        Type IQueryable.ElementType {
            get {
                return _items.ElementType;
            }
        }

        Expression IQueryable.Expression {
            get {
                return _items.Expression;
            }
        }

        IQueryProvider IQueryable.Provider {
            get {
                return _items.Provider;
            }
        }
    }
}
