/*
 * Bottom nesting level, where no transaction is open. InTransaction is false, committing or
 * rolling back throws TransactionAbsentException, and the undo/redo stack is the one given to the
 * constructor, checked with Guard.Null.
 */
using System;
using SolmeTix.Utils;

namespace SolmeTix.Commands
{
	class RootLevel : NestingLevel
	{
		IUndoRedoStack _undoRedoStack;

		public RootLevel(IUndoRedoStack undoRedoStack)
		{
			Guard.Null(() => undoRedoStack);
			_undoRedoStack = undoRedoStack;
		}

		public override ICommand CommitTransaction()
		{
			throw new TransactionAbsentException();
		}

		public override void RollbackTransaction(Action<UndoExceptionHandler> onException)
		{
			throw new TransactionAbsentException();
		}

		public override bool InTransaction
		{
			get { return false; }
		}

		protected override IUndoRedoStack UndoRedoStack
		{
			get { return _undoRedoStack; }
		}
	}
}
