/*
 * Runs commands, transactions, undo and redo over a stack of nesting levels whose bottom is the
 * root level, built around the supplied undo/redo stack. Each operation pushes its own level so
 * that nested work lands there, then pops it and hands the result to the level below. Public
 * members act on the top level.
 */
using System;
using System.Collections.Generic;
using SolmeTix.Utils;

namespace SolmeTix.Commands
{
    public class DefaultCommandManager : ICommandManager, IDisposable
    {
        private const int MAX_NESTING_LEVEL = 100;

        private readonly Stack<NestingLevel> _levels = new Stack<NestingLevel>();

        public DefaultCommandManager(Func<IUndoRedoStack> createRootUndoRedoStack)
        {
            Guard.Null<Func<IUndoRedoStack>>(() => createRootUndoRedoStack);
            _levels.Push(new RootLevel(createRootUndoRedoStack()));
        }

        #region ICommandManager Members

        public void BeginTransaction() {
            PushLevel(new TransactionLevel());
        }

        public void CommitTransaction() {
            // The transaction's work comes back as one command, which the enclosing level then
            // receives as a non-redo completion.
            ICommand command = CurrentLevel.CommitTransaction();
            PopLevel();

            CurrentLevel.AfterCompleteNestingLevel(command, false);
        }

        public void RollbackTransaction(Action<UndoExceptionHandler> onException) {
            var curLevel = CurrentLevel;
            // Commands run by the rollback collect in this undo level rather than in the
            // transaction.
            PushLevel(new UndoNestingLevel());
            
            var curLevelNum = CurrentNestingLevel;
            try {
                curLevel.RollbackTransaction(onException);
            } finally {
                // The undo level is popped only when the depth still matches what it was just
                // after pushing it.
                if (curLevelNum == CurrentNestingLevel)
                    PopLevel();

                // Removes the rolled-back transaction level itself, also when an undo threw.
                if (curLevel.InTransaction)
                    PopLevel();
            }
        }

        public bool InTransaction {
            get { return CurrentLevel.InTransaction; }
        }
        
        public void ExecuteCommand(ICommand command) {
            Guard.Null<ICommand>(() => command);

            ExecuteCommandCore(command, false);
        }

        private void ExecuteCommandCore(ICommand command, bool isRedoAction) {
            var level = new CommandLevel(command);
            PushLevel(level);

            ICommand reverseCommand = null;
            try {
                reverseCommand = level.ExecuteCommand();
            } finally {
                // A transaction left open by the command is rolled back along with the command;
                // UncompletedTransactionException is raised only if the command had returned,
                // otherwise the command's own exception propagates.
                if (CurrentLevel.InTransaction) {
                    try {
                        // rollback all pending transactions
                        while (CurrentLevel.InTransaction)
                            RollbackTransaction(null);
                    } finally {
                        PopLevel();
                        
                    }
                    level.RollbackCommand();

                    if (reverseCommand != null)
                        throw new UncompletedTransactionException();
                } else {
                    PopLevel();

                    // A null reverse command, from a throw or a null return, rolls the command
                    // back; otherwise the enclosing level records it, flagged as redo when called
                    // from Redo.
                    if (reverseCommand == null)
                        level.RollbackCommand();
                    else
                        CurrentLevel.AfterCompleteNestingLevel(reverseCommand, isRedoAction);
                }
            }
        }

        public void Undo() {
            var curLevel = CurrentLevel;
            PushLevel(new UndoNestingLevel());
            
            var curLevelNum = CurrentNestingLevel;
            try {
                curLevel.Undo();
            } finally {
                if (curLevelNum == CurrentNestingLevel)
                    PopLevel();
            }
        }

        /// <summary>
        /// Redo reuses the new-command path with the redo flag set.
        /// </summary>
        public void Redo() {
            ICommand command = CurrentLevel.PopRedoCommand();
            ExecuteCommandCore(command, true);
        }

        public bool CanUndo {
            get { return CurrentLevel.CanUndo; }
        }

        public bool CanRedo {
            get { return CurrentLevel.CanRedo; }
        }

        public int MaxNestingLevel {
            get { return MAX_NESTING_LEVEL; }
        }

        public int CurrentNestingLevel {
            get { return _levels.Count - 1; }
        }
        #endregion

        private NestingLevel CurrentLevel {
            get { return _levels.Peek(); }
        }

        private void PushLevel(NestingLevel level) {
            // Depth counts from 0 at the root, so pushing fails once it reaches 100, when the
            // stack holds the root plus 100 nested levels.
            if (CurrentNestingLevel == MaxNestingLevel)
                throw new NestingLevelOverflowException(MaxNestingLevel);
            
            _levels.Push(level);
        }

        private void PopLevel() {
            _levels.Pop();
        }

        #region IDisposable Members

        /// <summary>
        /// Clearing removes the root level too, so later calls that peek the current level throw
        /// InvalidOperationException.
        /// </summary>
        public void Dispose() {
            _levels.Clear();
        }
        #endregion

    }
}
