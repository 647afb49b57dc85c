/*
 * Records completed commands on an undo stack and undone commands on a redo stack. Undo moves a
 * command from undo to redo. Completing a new command clears the redo stack. Rollback undoes
 * everything recorded at this level, optionally letting a handler decide what happens when an undo
 * throws. NestingLevelWithUndoRedoStack supplies both stacks itself.
 */
using System;
using System.Collections.Generic;

namespace SolmeTix.Commands
{
	internal abstract class NestingLevelWithUndoRedoStack: NestingLevel, IUndoRedoStack
	{
		#region Implementation of IUndoRedoStack
		/// <summary>
		/// Both stacks are created on first push, peek or pop. The empty checks and enumerations
		/// read the fields directly, so they never allocate.
		/// </summary>
		Stack<ICommand> _undoStack;
		Stack<ICommand> _redoStack;

		Stack<ICommand> UndoStack
		{
			get
			{
				if (_undoStack == null)
					_undoStack = new Stack<ICommand>();
				return _undoStack;
			}
		}
		Stack<ICommand> RedoStack
		{
			get
			{
				if (_redoStack == null)
					_redoStack = new Stack<ICommand>();
				return _redoStack;
			}
		}

		protected override IUndoRedoStack UndoRedoStack
		{
			get
			{
				return this;
			}
		}

		void IUndoRedoStack.PushUndo(ICommand command)
		{
			UndoStack.Push(command);
		}

		ICommand IUndoRedoStack.PeekUndo()
		{
			return UndoStack.Peek();
		}

		ICommand IUndoRedoStack.PopUndo()
		{
			return UndoStack.Pop();
		}

		void IUndoRedoStack.PushRedo(ICommand command)
		{
			RedoStack.Push(command);
		}

		ICommand IUndoRedoStack.PeekRedo()
		{
			return RedoStack.Peek();
		}

		ICommand IUndoRedoStack.PopRedo()
		{
			return RedoStack.Pop();
		}

		bool IUndoRedoStack.UndoIsEmpty
		{
			get { return _undoStack == null || _undoStack.Count == 0; }
		}

		bool IUndoRedoStack.RedoIsEmpty
		{
			get { return _redoStack == null || _redoStack.Count == 0; }
		}

		/// <summary>
		/// One shared empty array serves as the enumeration for a stack that was never created.
		/// </summary>
		private static IEnumerable<ICommand> _emptyStack = new ICommand[0];
		IEnumerable<ICommand> IUndoRedoStack.UndoStack
		{
			get { return _undoStack ?? _emptyStack; }
		}

		IEnumerable<ICommand> IUndoRedoStack.RedoStack
		{
			get { return _redoStack ?? _emptyStack; }
		}
		#endregion
	}

	internal abstract class NestingLevel
	{
		#region Operations on stacks
		public void Undo()
		{
			if (UndoRedoStack.UndoIsEmpty)
				throw new EmptyUndoRedoStackException();
			// The command is peeked and popped only after its Undo succeeds. If Undo throws, it
			// stays on the undo stack and nothing moves to redo.
			ICommand command = UndoRedoStack.PeekUndo();
			command.Undo();
			UndoRedoStack.PopUndo();
			UndoRedoStack.PushRedo(command);
		}
		public ICommand PopRedoCommand()
		{
			if(UndoRedoStack.RedoIsEmpty)
				throw new EmptyUndoRedoStackException();
			return UndoRedoStack.PopRedo();
		}

		public bool CanUndo
		{
			get { return !UndoRedoStack.UndoIsEmpty; }
		}
		public bool CanRedo
		{
			get { return !UndoRedoStack.RedoIsEmpty; }
		}

		//This update the undo redo state of the command manager
		//In particular it
		//- adds the command to the undo stack if it is not null
		//- clears the redo stack if command is dequeued from command queue
		public void AfterCompleteNestingLevel(ICommand command, bool isRedoAction)
		{
			// A null command means nothing was recorded, so neither stack changes.
			if (command == null)
				return;
			// A newly completed command clears the redo history. A redone command is pushed back
			// onto the undo stack without discarding the remaining redo entries.
			if (!isRedoAction)
				ClearRedoStack();
			UndoRedoStack.PushUndo(command);
		}

		private void ClearRedoStack()
		{
			while (!UndoRedoStack.RedoIsEmpty)
				UndoRedoStack.PopRedo();
		}
		#endregion

		protected abstract IUndoRedoStack UndoRedoStack { get; }

		public abstract ICommand CommitTransaction();
		public abstract void RollbackTransaction(Action<UndoExceptionHandler> onException);

		protected void DoRollback(Action<UndoExceptionHandler> onException)
		{
			// Without a handler, Undo moves each command to the redo stack, and any exception
			// escapes and stops the rollback. With a handler, each command is popped before
			// undoing and never goes to redo. The loop stops at the first command that TryUndo
			// reports as failed.
			if(onException == null)
			{
				while(CanUndo)
					Undo();
				return;
			}
			while (CanUndo)
			{
				ICommand command = UndoRedoStack.PopUndo();
				if (!TryUndo(command, onException))
					return;
			}
		}

		protected static bool TryUndo(ICommand command, Action<UndoExceptionHandler> onException)
		{
			bool successful = false;
			try
			{
				command.Undo();
				successful = true;
			}
			catch (Exception ex)
			{
				// The handler chooses one of three outcomes: ignore, which counts as success;
				// retry, which undoes the same command again with the handler given; or abort,
				// which counts as failure. If it chooses none, the result stays false.
				onException(new UndoExceptionHandler(ex,
					h => { successful = true; },
					h => { successful = TryUndo(command, h); }, 
					() => { successful = false; }));
			}
			return successful;
		}

		public abstract bool InTransaction { get; }
	}
}
