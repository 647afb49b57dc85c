/*
 * Makes removals from a collection property undoable. The tuner hooks an interceptor into each
 * remove action it tunes, and that interceptor runs the rest of the removal as a command through
 * the current command manager. The command's Do runs the inner interceptor chain and keeps its
 * boolean result in CanUndo, which the interceptor then returns. Undo uses an adder for the same
 * property to put the item back at the index recorded in the arguments.
 */
using System;
using SolmeTix.Utils;
using SolmeTix.Commands;
using SolmeTix.Actions;
using SolmeTix.Actions.Collections;

namespace SolmeTix.Actions.Collections
{
    public class ExecuteCommandByManagerRemoveItemTuner<TYPE, ITEM> : RemoveItemActionTuner<TYPE, ITEM>
    {
        protected override void Tune(IRemoveCollectionItemAction<TYPE, ITEM> action, IActionManager actionManager)
        {
            var interceptor = CreateInterceptor(action.PropertyName, actionManager);

            // The interceptor is added with CommandExecutionPriority, which sets where it runs among the
            // action's other interceptors.
            action.AddInterceptor(interceptor, Constants.InterceptorsPriority.CommandExecutionPriority);
        }

        /// <summary>
        /// One AdderLoader is built per tuned action and shared by every command this interceptor
        /// creates.
        /// </summary>
        private ActionInterceptor<ChangeCollectionActionArgs<TYPE, ITEM>, bool> CreateInterceptor(string propertyName, IActionManager actionManager)
        {
            var adder = new AdderLoader<TYPE, ITEM>(propertyName, actionManager);

            return delegate(ChangeCollectionActionArgs<TYPE, ITEM> args, Func<ChangeCollectionActionArgs<TYPE, ITEM>, bool> inner)
            {
                var command = new Command(args, inner, adder);
                CommandManager.Current.ExecuteCommand(command);

                return command.CanUndo;
            };
        }

        private class Command : ICommand
        {
            private readonly ChangeCollectionActionArgs<TYPE, ITEM> _args;
            private readonly AdderLoader<TYPE, ITEM> _adder;
            private readonly Func<ChangeCollectionActionArgs<TYPE, ITEM>, bool> _inner;
            /// <summary>
            /// True only after a Do whose inner removal reported success; Undo clears it, so a
            /// second Undo does not insert the item twice.
            /// </summary>
            public bool CanUndo;

            public Command(ChangeCollectionActionArgs<TYPE, ITEM> args, Func<ChangeCollectionActionArgs<TYPE, ITEM>, bool> inner, AdderLoader<TYPE, ITEM> adder)
            {
                _args = args;
                _inner = inner;
                _adder = adder;
            }

            public void Do()
            {
                CanUndo = _inner(_args);
            }

            public void Undo()
            {
                if (CanUndo)
                {
                    _adder.AddItem(_args.Collection, _args.Index, _args.Item);
                    CanUndo = false;
                }
            }

            public bool CanRedo
            {
                get { return true; }
            }
        }
    }
}
