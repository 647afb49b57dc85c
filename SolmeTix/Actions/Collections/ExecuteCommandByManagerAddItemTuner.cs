/*
 * Tunes add-item actions so every add runs as an undoable command through CommandManager.Current.
 * The interceptor wraps the arguments and the rest of the interceptor chain in a Command. Do runs
 * that chain and records its success, and Undo removes the same item at the same index through a
 * RemoverLoader built for the property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using SolmeTix.Validation;
using SolmeTix.Actions;
using SolmeTix.Actions.Collections;
using SolmeTix.Commands;

namespace SolmeTix.Actions.Collections
{
    public class ExecuteCommandByManagerAddItemTuner<TYPE, ITEM> : AddItemActionTuner<TYPE, ITEM>
    {
        private class Command : ICommand
        {
            private readonly ChangeCollectionActionArgs<TYPE, ITEM> _args;
            private readonly RemoverLoader<TYPE, ITEM> _remover;
            private readonly Func<ChangeCollectionActionArgs<TYPE, ITEM>, bool> _inner;

            /// <summary>
            /// True only after Do's inner chain reported success and before an Undo; Undo resets
            /// it, so a second Undo does nothing.
            /// </summary>
            public bool CanUndo;

            public Command(ChangeCollectionActionArgs<TYPE, ITEM> args, Func<ChangeCollectionActionArgs<TYPE, ITEM>, bool> inner, RemoverLoader<TYPE, ITEM> remover)
            {
                _args = args;
                _inner = inner;
                _remover = remover;
            }

            public void Do()
            {
                CanUndo = _inner(_args);
            }

            public void Undo()
            {
                if (CanUndo)
                {
                    _remover.RemoveItem(_args.Collection, _args.Index, _args.Item);
                    CanUndo = false;
                }
            }

            public bool CanRedo { get { return true; } }
        }

        protected override void Tune(IAddCollectionItemAction<TYPE, ITEM> action, IActionManager actionManager)
        {
            var interceptor = CreateInterceptor(action.PropertyName, actionManager);

            // CommandExecutionPriority fixes where this interceptor sits relative to others on the same
            // action.
            action.AddInterceptor(interceptor, Constants.InterceptorsPriority.CommandExecutionPriority);
        }
        
        private ActionInterceptor<ChangeCollectionActionArgs<TYPE, ITEM>, bool> CreateInterceptor(string propertyName, IActionManager actionManager)
        {
            // One remover per interceptor, shared by every command that interceptor creates.
            var remover = new RemoverLoader<TYPE, ITEM>(propertyName, actionManager);

            return (args, inner) =>
            {
                var command = new Command(args, inner, remover);

                CommandManager.Current.ExecuteCommand(command);
                // Reports whatever CanUndo holds when ExecuteCommand returns, which is the inner
                // chain's result if the manager ran Do.
                return command.CanUndo;
            };
        }
    }
}
