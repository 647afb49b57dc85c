/*
 * Adds an interceptor to getters of properties whose type is a generic dictionary, so that a null
 * value is replaced by a new Dictionary<KEY, VALUE> and stored back through the property's set
 * action. Tune checks the property type and registers the interceptor. CreateInterceptor closes
 * CreateDictProvider over the dictionary's key and value types by reflection, and the provider's
 * interceptor wraps the inner getter. The set action is fetched from the action manager only when
 * a null first has to be replaced.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Actions.PropertyAccess;
using System.Collections;
using SolmeTix.Utils;

namespace SolmeTix.Actions.Collections
{
   public class AutoCreateDictionaryTuner<TYPE, PROPERTY> : GetPropertyActionTuner<TYPE, PROPERTY>
   {
      private static bool CanTune(string propertyName)
      {
         return typeof(PROPERTY).Is(typeof(IDictionary<,>));
      }

      protected override void Tune(IGetPropertyAction<TYPE, PROPERTY> action, IActionManager actionManager)
      {
         if (!CanTune(action.PropertyName)) return;

         var interceptor = CreateInterceptor(action.PropertyName, actionManager);
         // The interceptor is registered with AutoCreateCollectionPriority among the other interceptors on this
         // get action.
         action.AddInterceptor(interceptor, Constants.InterceptorsPriority.AutoCreateCollectionPriority);
      }

      private ActionInterceptor<TYPE, PROPERTY> CreateInterceptor(string propertyName, IActionManager actionManager)
      {
         // The extension is used to obtain the IDictionary<,> type arguments of PROPERTY, taken as
         // key at index 0 and value at index 1.
         var args = typeof(PROPERTY).GetGenericArguments(typeof(IDictionary<,>));
         // CreateDictProvider is nested in a generic class, so its open definition has four type
         // parameters: the outer TYPE and PROPERTY, then KEY and VALUE.
         var type = typeof(CreateDictProvider<,>).MakeGenericType(typeof(TYPE), typeof(PROPERTY), args[0], args[1]);
         // Activator passes propertyName and actionManager to the provider's two-argument
         // constructor.
         var provider = Activator.CreateInstance(type, propertyName, actionManager) as IInterceptorProvider;
         return provider.Interceptor;
      }

      private interface IInterceptorProvider
      {
         ActionInterceptor<TYPE, PROPERTY> Interceptor { get; }
      }

      private class CreateDictProvider<KEY, VALUE> : IInterceptorProvider
      {
         /// <summary>
         /// Deferring the lookup means a getter that never yields null never asks the action
         /// manager for a set action.
         /// </summary>
         private LazyProperty<ISetPropertyAction<TYPE, PROPERTY>> _setPropAction;

         public CreateDictProvider(string propertyName, IActionManager actionManager)
         {
            _setPropAction = new LazyProperty<ISetPropertyAction<TYPE, PROPERTY>>(() =>
               actionManager.GetAction<ISetPropertyAction<TYPE, PROPERTY>>(propertyName));
         }

         private PROPERTY DecorateGetPropertyAction(TYPE instance, Func<TYPE, PROPERTY> inner)
         {
            PROPERTY value = inner(instance);
            // A non-null value passes through, and so does null when PROPERTY cannot hold a
            // Dictionary<KEY, VALUE>, for example a property typed as some other class that
            // implements IDictionary.
            if (value != null || !typeof(PROPERTY).IsAssignableFrom(typeof(Dictionary<KEY, VALUE>)))
               return value;
            // Without a set action a new dictionary could not be stored, so the value is returned
            // as it is, as AutoCreateCollectionTuner does.
            var setAction = SetPropertyAction;
            if (setAction == null)
               return value;

            // The cast goes through object because C# cannot convert Dictionary<KEY, VALUE>
            // straight to the type parameter PROPERTY.
            value = (PROPERTY)(object)new Dictionary<KEY, VALUE>();
            // Storing the new dictionary means later reads get this same instance back from the
            // inner getter.
            setAction.SetValueCore(instance, value);
            return value;
         }

         public ActionInterceptor<TYPE, PROPERTY> Interceptor
         {
            get
            {
               return new ActionInterceptor<TYPE, PROPERTY>(DecorateGetPropertyAction);
            }
         }

         private ISetPropertyAction<TYPE, PROPERTY> SetPropertyAction
         {
            get
            {
               return _setPropAction.Value;
            }
         }
      }
   }
}
