/*
 * Gives typed get and set access to one property of TYPE by routing reads and writes through
 * actions that ActionManager.Current resolves by property name. The constructor registers get and
 * set providers, plus add and remove item providers for non-string enumerable properties, in the
 * composition container, then installs default delegates. Each default delegate resolves the real
 * action on first use and replaces itself with that action's Execute, so later calls skip the
 * lookup. ProviderChanged resets both delegates so the next call resolves again.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Actions;
using SolmeTix.Actions.PropertyAccess;
using System.Linq.Expressions;
using System.Reflection;
using SolmeTix.Utils;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

namespace SolmeTix.Aspects
{
    public class Property<TYPE, PROPERTY>
    {
        private string _propertyName;
        private Func<TYPE, PROPERTY> _getAction;
        private Func<SetPropertyActionArgs<TYPE, PROPERTY>, bool> _setAction;

        /// <summary>
        /// For a class property, prefers a same-named interface property of the same type, so that
        /// actions are keyed on the interface; e.g. Person : INamed with a string Name returns
        /// INamed.Name.
        /// </summary>
        private static PropertyInfo GetProperty(string propertyName)
        {
            PropertyInfo property = typeof(TYPE).GetPropertyEx(propertyName);
            // The property is returned unchanged when it is not found, when TYPE is an interface,
            // or when it is already declared on an interface.
            if (property == null || typeof(TYPE).IsInterface || property.DeclaringType.IsInterface)
                return property;
            //Tries to find a property with same type in interfaces implemented by TYPE
            var interfaces = typeof(TYPE).GetInterfaces();
            foreach (var i in interfaces)
            {
                var prop = i.GetProperty(propertyName);
                if (prop != null && prop.PropertyType == property.PropertyType)
                    return prop;
            }
            return property;
        }

        public Property(Func<TYPE, PROPERTY> getter, Action<TYPE, PROPERTY> setter, string propertyName)
            : this(getter, setter, GetProperty(propertyName))
        { }
        
        /// <summary>
        /// Going through the name applies GetProperty's preference for an interface property.
        /// </summary>
        public Property(Func<TYPE, PROPERTY> getter, Action<TYPE, PROPERTY> setter, Expression<Func<TYPE, PROPERTY>> propertyExpression)
            : this(getter, setter, Type<TYPE>.GetProperty(propertyExpression).Name)
        { }

        public Property(Func<TYPE, PROPERTY> getter, Action<TYPE, PROPERTY> setter, PropertyInfo property)
        {
            Guard.Null(() => property);
            Guard.Null(() => getter);
            Guard.Null(() => setter);

            _propertyName = property.Name;
            ResetActions();
            // Once the provider changes, the next get or set resolves its action again instead of
            // reusing a cached Execute.
            ActionManager.ProviderChanged += new System.Action(ResetActions);

            var container = ServiceLocator.Current.GetInstance<CompositionContainer>();
            var batch = new CompositionBatch();

            batch.AddExport<IActionProvider>(new SetPropertyActionProvider<TYPE, PROPERTY>(property, setter));
            batch.AddExport<IActionProvider>(new GetPropertyActionProvider<TYPE, PROPERTY>(property, getter));

            // string is excluded even though it implements IEnumerable<char>.
            if (property.PropertyType.Is(typeof(IEnumerable<>)) && property.PropertyType != typeof(string))
            {
                // e.g. a List<Order> property gives Order as the item type for the add and remove
                // providers.
                var type = property.PropertyType.GetGenericArgument(typeof(IEnumerable<>));
                var addItemActionType = typeof(Actions.Collections.AddItemActionProvider<,>).MakeGenericType(typeof(TYPE), type);
                batch.AddExport<IActionProvider>((IActionProvider)Activator.CreateInstance(addItemActionType, property));

                var removeItemActionType = typeof(Actions.Collections.RemoveItemActionProvider<,>).MakeGenericType(typeof(TYPE), type);
                batch.AddExport<IActionProvider>((IActionProvider)Activator.CreateInstance(removeItemActionType, property));
            }

            // Every export is added to the batch first and then composed in a single call.
            container.Compose(batch);
        }


        private void ResetActions()
        {
            _getAction = DefaultGetAction;
            _setAction = DefaultSetAction;
        }

        private PROPERTY DefaultGetAction(TYPE entity)
        {
            var action = ActionManager.Current.GetAction<IGetPropertyAction<TYPE, PROPERTY>>(_propertyName);
            // From now on GetValue calls the resolved action directly, until ResetActions runs.
            _getAction = action.Execute;

            return _getAction(entity);
        }

        private bool DefaultSetAction(SetPropertyActionArgs<TYPE, PROPERTY> args)
        {
            var action = ActionManager.Current.GetAction<ISetPropertyAction<TYPE, PROPERTY>>(_propertyName);
            // Mirrors the getter: the resolved Execute replaces this method for later SetValue
            // calls.
            _setAction = action.Execute;

            return _setAction(args);
        }

        public PROPERTY GetValue(TYPE entity)
        {
            return _getAction(entity);
        }

        public bool SetValue(TYPE entity, PROPERTY value)
        { 
            // Returns the set action's bool result unchanged.
            return _setAction(new SetPropertyActionArgs<TYPE, PROPERTY>(entity, value));
        }
    }
}
