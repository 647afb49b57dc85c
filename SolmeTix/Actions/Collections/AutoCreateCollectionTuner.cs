/*
 * Wraps collection-typed properties so that reading one returns an aggregated collection wrapper.
 * Tune acts only on properties whose declared type is a generic IList<>, ICollection<> or
 * IEnumerable<> interface and that carry no CalculatedAttribute. For those it builds a provider
 * for the item type by reflection and adds the provider's interceptor to the get action. On each
 * get the interceptor runs the underlying getter and wraps any value that is not already an
 * IAggregatedCollection. It then writes the wrapper back through the property's set action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SolmeTix;
using SolmeTix.Actions;
using SolmeTix.Actions.PropertyAccess;
using SolmeTix.Utils;

namespace SolmeTix.Actions.Collections
{
    public class AutoCreateCollectionTuner<TYPE, PROPERTY> : GetPropertyActionTuner<TYPE, PROPERTY>
    {
        private static bool CanTune(IGetPropertyAction<TYPE, PROPERTY> action, IActionManager actionManager)
        {
            if (!IsWrappableCollection(typeof (PROPERTY)))
                return false;

            if (action.PropertyAttributes.Any(x => x is CalculatedAttribute))
                return false;
            
            return true;
        }

        private static bool IsWrappableCollection(Type type)
        {
            // Only generic interface types qualify, so a concrete List<T> or an array fails here
            // and the property keeps its plain getter.
            if (!type.IsGenericType) return false;
            
            if (!type.IsInterface) return false;
            
            Type topType = type.GetGenericTypeDefinition();
            return topType == typeof(IList<>) || topType == typeof(ICollection<>) || topType == typeof(IEnumerable<>);
        }

        protected override void Tune(IGetPropertyAction<TYPE, PROPERTY> action, IActionManager actionManager)
        {
            if(!CanTune(action, actionManager))
                return;
            
            var actionInterceptor = CreateInterceptor(action.PropertyName, actionManager);
            action.AddInterceptor(actionInterceptor, Constants.InterceptorsPriority.AutoCreateCollectionPriority);
        }

        private ActionInterceptor<TYPE, PROPERTY> CreateInterceptor(string propertyName, IActionManager actionManager)
        {
            // The nested provider needs the item type as a third type argument, which is obtained
            // through GetGenericArgument against IEnumerable<>.
            var collectionItemType = typeof (PROPERTY).GetGenericArgument(typeof (IEnumerable<>));
            // A class nested in a generic class also carries the outer TYPE and PROPERTY
            // parameters, so the open definition is closed with all three, for example TYPE,
            // IList<string>, string.
            var providerType = typeof (AutoCreateCollectionInterceptorProvider<>).MakeGenericType(typeof (TYPE), typeof (PROPERTY),
                                                                                                  collectionItemType);
            var provider = Activator.CreateInstance(providerType, propertyName, actionManager) as IInterceptorProvider;
            return provider.Interceptor;
        }
        
        private class AutoCreateCollectionInterceptorProvider<ITEM> : IInterceptorProvider
        {
            private readonly LazyProperty<ISetPropertyAction<TYPE, PROPERTY>> _setPropertyAction;
            private Func<TYPE, ICollection<ITEM>, object> _createCollection;

            public AutoCreateCollectionInterceptorProvider(string propertyName, IActionManager actionManager)
            {
                bool isAssociation = false;
                // Only list-typed properties are checked for being a collection association end;
                // other shapes leave isAssociation false.
                if(typeof(PROPERTY).Is(typeof(IList<ITEM>)))
                {
                    var propertyInfo = typeof(TYPE).GetProperty(propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    var associationManager = ServiceLocator.Current.GetInstance<SolmeTix.Actions.Associations.IAssociationManager>();
                    isAssociation = associationManager.IsCollectionAssociationEnd(propertyInfo);
                }

                // The set action is looked up on first use rather than here in the constructor.
                _setPropertyAction = new LazyProperty<ISetPropertyAction<TYPE, PROPERTY>>(() => actionManager.GetAction<ISetPropertyAction<TYPE, PROPERTY>>(propertyName));
                BuildCollectionFactory(new CollectionModifier<TYPE, ITEM>(propertyName, actionManager), isAssociation);
            }

            private void BuildCollectionFactory(IAggregatedCollectionModifier<ITEM> collectionModifier, bool isAssociation)
            {
                // List properties get an ordered set for association ends and a bag otherwise;
                // other collection shapes get a set. The list wrappers receive the core collection
                // cast to IList<ITEM>, which is null when the stored value is not a list.
                if (typeof(PROPERTY).Is(typeof(IList<ITEM>)))
                {
                    if (isAssociation)
                        _createCollection = (entity, coreCollection) => new AggregatedOrderedSet<ITEM>(entity, collectionModifier, coreCollection as IList<ITEM>);
                    else
                        _createCollection = (entity, coreCollection) => new AggregatedBag<ITEM>(entity, collectionModifier, coreCollection as IList<ITEM>);
                }

                else
                    _createCollection = (entity, coreCollection) => new AggregatedSet<ITEM>(entity, collectionModifier, coreCollection);
            }
            
            private PROPERTY DecorateGetPropertyAction(TYPE instance, Func<TYPE, PROPERTY> inner)
            {
                var result = inner(instance);

                ISetPropertyAction<TYPE, PROPERTY> setPropertyAction = SetPropertyAction;

                // Without a set action the wrapper could not be stored, so the raw value is
                // returned unwrapped.
                if (setPropertyAction == null)
                    return result;

                // A value that is already wrapped is returned as it is, which keeps repeated gets
                // from wrapping a wrapper.
                if (result != null && result is IAggregatedCollection<ITEM>)
                    return result;

                // A null stored value, or one that is not an ICollection<ITEM>, reaches the
                // factory as a null core collection.
                result = (PROPERTY)_createCollection(instance, result as ICollection<ITEM>);

                // Storing the wrapper lets a later get that reads it back take the early return
                // above instead of wrapping again.
                setPropertyAction.SetValueCore(instance, result);
                return result;
            }

            public ActionInterceptor<TYPE, PROPERTY> Interceptor
            {
                // Each read creates a new interceptor, but every one of them calls back into this
                // provider and shares its lazy set action and factory.
                get { return new ActionInterceptor<TYPE, PROPERTY>(DecorateGetPropertyAction);}
            }

            private ISetPropertyAction<TYPE, PROPERTY> SetPropertyAction
            {
                get { return _setPropertyAction.Value; }
            }
        }
        
        private interface IInterceptorProvider
        {
            ActionInterceptor<TYPE, PROPERTY> Interceptor { get; }
        }
    }
}
