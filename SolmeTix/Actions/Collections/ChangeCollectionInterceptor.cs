/*
 * Lets subclasses intercept add or remove actions on a named collection property. Tune registers a
 * wrapper on the action, but only when CanIntercept accepts the property name. On each call the
 * wrapper stores the inner action and its arguments in thread-static fields, runs the abstract
 * Intercept, and then restores the previous values. The protected Invoke overloads and the
 * AddItemCore and RemoveItemCore methods read those fields. They are therefore only meaningful
 * while Intercept is running on the same thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SolmeTix.Actions.Collections;

namespace SolmeTix.Actions.Collections
{
	/// <summary>
	/// Interceptor for actions working with the collections.
	/// </summary>
	/// <typeparam name="ITEM">Type of the collection item.</typeparam>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class ChangeCollectionInterceptor<ACTION, TYPE, ITEM> : ActionTuner<ACTION> where ACTION : IChangeCollectionAction<TYPE, ITEM>
	{
		#region Fields (2)
		/// <summary>
		/// ThreadStatic gives each thread its own copy of these fields per closed generic type. On
		/// any thread where no interception is in progress they hold null.
		/// </summary>
		[ThreadStatic]
		private static Func<ChangeCollectionActionArgs<TYPE, ITEM>, bool> _currentInnerAction;
		[ThreadStatic]
		private static ChangeCollectionActionArgs<TYPE, ITEM> _currentArgs;

		#endregion Fields

		#region Methods

		/// <summary>
		/// Intercepts the change collection action.
		/// </summary>
		/// <param name="instance">The collection owner.</param>
		/// <param name="collection">The object collection.</param>
		/// <param name="index">The index where the item has been (or will have been) added.</param>
		/// <param name="item">The object item.</param>
		protected abstract bool Intercept(TYPE instance, IEnumerable<ITEM> collection, int index, ITEM item);

		/// <summary>
		/// Gets the priority.
		/// </summary>
		/// <value>
		/// The priority.
		/// </value>
		public override int Priority
		{
			// This value is passed to AddInterceptor as the registration priority.
			get { return 0; }
		}

        /// <summary>
        /// Intercepts the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="actionManager">The action manager.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        sealed protected override void Tune(ACTION action, IActionManager actionManager)
        {
            if (CanIntercept(action.PropertyName))
            {
                action.AddInterceptor((args, inner) =>
                    {
                        // The values already in the fields are saved first, so an interception
                        // nested on the same thread can run. When the inner call returns, the
                        // outer Intercept still sees its own inner action and arguments.
                        Func<ChangeCollectionActionArgs<TYPE, ITEM>, bool> outerInnerAction = _currentInnerAction;
                        var outerArgs = _currentArgs;

                        _currentInnerAction = inner;
                        _currentArgs = args;

                        try
                        {
                            return Intercept(args.Owner, args.Collection, args.Index, args.Item);
                        }
                        finally
                        {
                            // Restoring in finally puts the outer state back even when Intercept
                            // throws.
                            _currentInnerAction = outerInnerAction;
                            _currentArgs = outerArgs;
                        }
                    }, Priority);
            }
        }

		/// <summary>
		/// The default accepts every property name. An override that returns false makes Tune
		/// register nothing for that action.
		/// </summary>
		protected virtual bool CanIntercept(string propertyName)
		{
			return true;
		}

        protected bool Invoke()
        {
            // This runs the remaining chain with the unchanged arguments of the current call.
            return _currentInnerAction(_currentArgs);
        }

        protected bool Invoke(ITEM item)
        {
            // The new arguments keep the current collection and index and replace only the item.
            return _currentInnerAction(new ChangeCollectionActionArgs<TYPE, ITEM>(_currentArgs.Collection, _currentArgs.Index, item));
        }

        protected bool Invoke(int index, ITEM item)
        {
            // The new arguments keep the current collection and replace both the index and the
            // item.
            return _currentInnerAction(new ChangeCollectionActionArgs<TYPE, ITEM>(_currentArgs.Collection, index, item));
        }

        protected bool AddItemCore(ITEM item)
        {
            // This acts on the current call's collection directly rather than through the inner
            // action chain.
            return _currentArgs.Collection.AddItem(item);
        }

        protected bool RemoveItemCore(ITEM item)
        {
            return _currentArgs.Collection.RemoveItem(item);
        }

		#endregion Methods
		#region Constructors

		protected ChangeCollectionInterceptor()
		{
		}

		#endregion Constructors
    }
	#region Types

	/// <summary>
	/// Fixes the action type to the remove-item action, so subclasses only supply the owner and
	/// item types.
	/// </summary>
	public abstract class RemoveItemInterceptor<TYPE, ITEM> : ChangeCollectionInterceptor<IRemoveCollectionItemAction<TYPE, ITEM>, TYPE, ITEM>
	{
		#region Constructors

		protected RemoveItemInterceptor()
		{
		}

		#endregion Constructors
    }
	#endregion Types
}
