/*
 * Nesting level that always reports being inside a transaction. Committing packs the recorded undo
 * stack into one command, or returns null when nothing was recorded; rollback is handed to
 * DoRollback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolmeTix.Commands
{
    class TransactionLevel : NestingLevelWithUndoRedoStack
    {
        public override ICommand CommitTransaction()
        {
            if (UndoRedoStack.UndoIsEmpty) return null;

            return new TransactionCommand(UndoRedoStack.UndoStack);
        }

        public override void RollbackTransaction(Action<UndoExceptionHandler> onException)
        {
            DoRollback(onException);
        }

        public override Boolean InTransaction
        {
            get { return true; }
        }

        /// <summary>
        /// ToArray keeps the undo stack's enumeration order; Do walks the array from last to first
        /// and Undo from first to last, so each is the exact reverse of the other.
        /// </summary>
        class TransactionCommand : ICommand
        {
            private ICommand[] _commands;

            public TransactionCommand(IEnumerable<ICommand> commands)
            {
                _commands = commands.ToArray();
            }

            void ICommand.Do()
            {
                for (var i = _commands.Length - 1; i >= 0; i--)
                {
                    _commands[i].Do();
                }
            }

            void ICommand.Undo()
            {
                for (var i = 0; i < _commands.Length; i++)
                {
                    _commands[i].Undo();
                }
            }

            /// <summary>
            /// The combined command reports that it cannot be redone.
            /// </summary>
            Boolean ICommand.CanRedo
            {
                get { return false; }
            }
        }
    }
}
