/*
 * Adds a setter interceptor to properties whose type counts as an IEnumerable<> but is neither
 * string nor an array. The interceptor is built by reflection: the item type is read from
 * PROPERTY, and a nested provider closed over TYPE, PROPERTY and that item type is instantiated.
 * The provider's Aggregate method becomes the interceptor. On each assignment it gives the new
 * value the owner and a CollectionModifier when the value is an ICollection<ITEM> and a
 * not-yet-aggregated IAggregatableCollection<ITEM>, and in every case it then passes the call to
 * the inner setter.
 */
namespace SolmeTix.Actions.Collections {
    using System;
    using System.Collections.Generic;
    using SolmeTix.Actions.PropertyAccess;


    public class AdaptCollectionTuner<TYPE, PROPERTY> :
        SetPropertyActionTuner<TYPE, PROPERTY> {

        /// <summary>
        /// Example: List&lt;int&gt; passes, while string (enumerable as chars) and int[] are turned
        /// away by the two extra checks.
        /// </summary>
        private static bool CanTune() {
            var propertyType = typeof(PROPERTY);
            return  propertyType.Is(typeof(IEnumerable<>)) &&
                    !propertyType.Is(typeof(string)) &&
                    !propertyType.IsArray;
        }

        protected override void Tune(ISetPropertyAction<TYPE, PROPERTY> action, IActionManager actionManager) {
            // Properties that fail the check get no interceptor, so their setter runs unchanged.
            if (!CanTune()) {
                return;
            }
            var interceptor = this.CreateInterceptor(action.PropertyName, actionManager);
            // AdaptCollectionPriority ties this interceptor's place among the other setter interceptors;
            // SkipModificationTuner uses SkipModificationsPriority.
            action.AddInterceptor(interceptor, priority: Constants.InterceptorsPriority.AdaptCollectionPriority);
        }

        private ActionInterceptor<SetPropertyActionArgs<TYPE, PROPERTY>, bool> CreateInterceptor(
            string propertyName,
            IActionManager actionManager) {

            // For List<Foo> the item type is Foo, so the provider closes as
            // AdaptCollectionInterceptorProvider<Foo>.
            var collectionItemType = typeof(PROPERTY).GetGenericArgument(typeof(IEnumerable<>));
            var interceptorProviderType =
                typeof(AdaptCollectionTuner<,>.AdaptCollectionInterceptorProvider<>).MakeGenericType(typeof(TYPE), typeof(PROPERTY), collectionItemType);

            // The arguments are passed in the order of the provider's (string, IActionManager)
            // constructor, which Activator matches at run time.
            var interceptorProvider =
                Activator.CreateInstance(interceptorProviderType, propertyName, actionManager) as IInterceptorProvider;

            return interceptorProvider.Interceptor;
        }

        #region private classes

        private interface IInterceptorProvider {
            ActionInterceptor<SetPropertyActionArgs<TYPE, PROPERTY>, bool> Interceptor { get; }
        }

        private class AdaptCollectionInterceptorProvider<ITEM> :
            IInterceptorProvider {

            /// <summary>
            /// One modifier per provider, shared by every collection this interceptor aggregates.
            /// </summary>
            private IAggregatedCollectionModifier<ITEM> _collectionModifier;

            public AdaptCollectionInterceptorProvider(string propertyName, IActionManager actionManager) {
                _collectionModifier = new CollectionModifier<TYPE, ITEM>(propertyName, actionManager);
            }

            public bool Aggregate(
                SetPropertyActionArgs<TYPE, PROPERTY> args, 
                Func<SetPropertyActionArgs<TYPE, PROPERTY>, bool> inner) {

                var itemCollection = args.Value as ICollection<ITEM>;
                if (itemCollection != null) {
                    var aggregatableCol = args.Value as IAggregatableCollection<ITEM>;
                    // A collection that is already aggregated keeps its first owner and modifier.
                    if (aggregatableCol != null && !aggregatableCol.IsAggregated) {
                        aggregatableCol.Aggregate(args.Owner, _collectionModifier);
                    }
                }
                return inner(args);
            }

            public ActionInterceptor<SetPropertyActionArgs<TYPE, PROPERTY>, bool> Interceptor {
                get {
                    return new ActionInterceptor<SetPropertyActionArgs<TYPE, PROPERTY>, bool>(this.Aggregate);
                }
            }
        }

        #endregion
    }
}
