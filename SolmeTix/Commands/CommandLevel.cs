/*
 * Runs one command as a nesting level with its own undo/redo stack. ExecuteCommand performs Do. If
 * the level's stack can then undo, it returns a CompositeCommand that undoes those nested entries
 * before undoing the command itself; otherwise it returns the command unchanged. Transactions are
 * not available at this level: commit and rollback throw TransactionAbsentException.
 */
using System.Collections.Generic;

namespace SolmeTix.Commands
{
    internal class CommandLevel : NestingLevelWithUndoRedoStack
    {
        private ICommand _command;

        public CommandLevel(ICommand command)
        {
            _command = command;
        }

        public ICommand ExecuteCommand()
        {
            _command.Do();

            // The nested undo stack is taken top first, so undo replays the nested work, newest
            // first, before the outer command is undone.
            if (CanUndo)
                return new CompositeCommand(_command).Add(UndoRedoStack.UndoStack);

            return _command;
        }

        public void RollbackCommand()
        {
            base.DoRollback(null);
        }

        public override ICommand CommitTransaction()
        {
            throw new TransactionAbsentException();
        }

        public override void RollbackTransaction(System.Action<UndoExceptionHandler> onException)
        {
            throw new TransactionAbsentException();
        }

        /// <summary>
        /// Always false, to match the throwing transaction members above.
        /// </summary>
        public override bool InTransaction
        {
            get { return false; }
        }

        private class CompositeCommand : ICommand
        {
            private ICommand _doCommand;
            private List<ICommand> _undoCommands;

            /// <summary>
            /// Wrapping a composite keeps only its do command; its undo list is not copied.
            /// </summary>
            public CompositeCommand(ICommand doCommand)
            {
                var composite = doCommand as CompositeCommand;
                if (composite == null)
                    _doCommand = doCommand;
                else
                    _doCommand = composite._doCommand;
            }

            public void Do()
            {
                _doCommand.Do();
            }

            public void Undo()
            {
                // Nested entries are undone in list order, then the outer command. With no nested
                // entries the list stays null and only the outer undo runs.
                _undoCommands?.ForEach(delegate (ICommand c) { c.Undo(); });
                _doCommand.Undo();
            }

            public bool CanRedo
            {
                get { return _doCommand.CanRedo; }
            }

            public CompositeCommand Add(IEnumerable<ICommand> commands)
            {
                foreach (var item in commands)
                {
                    Add(item);
                }

                return this;
            }

            /// <summary>
            /// Flattens nested composites by appending their undo entries first and then their do
            /// command. For a stack holding composite{do A, undo [x, y]} and then B, the list
            /// becomes x, y, A, B.
            /// </summary>
            private void Add(ICommand command)
            {
                var composite = command as CompositeCommand;

                if (composite == null)
                {
                    if (_undoCommands == null)
                        _undoCommands = new List<ICommand>();

                    _undoCommands.Add(command);
                    return;
                }

                if (composite._undoCommands != null)
                {
                    foreach (var item in composite._undoCommands)
                    {
                        Add(item);
                    }
                }

                if (_undoCommands == null)
                    _undoCommands = new List<ICommand>();

                _undoCommands.Add(composite._doCommand);
            }
        }
    }
}
