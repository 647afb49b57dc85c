/*
 * Static facade over the current ICommandManager for transactions, command execution and
 * undo/redo. Every member resolves Current afresh through a replaceable provider delegate. The
 * default provider keeps its DefaultCommandManager in Context.Current under the command manager
 * key and creates it on first use.
 */
using System;
using SolmeTix.Commands;
using SolmeTix.Utils;

namespace SolmeTix
{
	/// <summary>
	/// Core functionality of SolmeTix library.
	/// </summary>
	public static class CommandManager
	{
		private static ICommandManager DefaultProvider()
		{
			object result;
			var context = Context.Current;
			// The manager is created and stored only when the current context has none, so later
			// calls in that context reuse it.
			if (!context.TryGetValue(_cmKey, out result))
			{
				result = new DefaultCommandManager(Type<Func<IUndoRedoStack>>.GetInstance("RootUndoRedoStack"));
				context.AddOrReplace(_cmKey, result);
			}
			return (ICommandManager)result;
		}

		private static Func<ICommandManager> _getCommandManager = DefaultProvider;

		private static readonly object _cmKey = ContextKeys.CommandManagerKey;

		/// <summary>
		/// Takes effect for every later call, including calls between a BeginTransaction and its
		/// commit or rollback, which would then reach the new provider's manager.
		/// </summary>
		public static void SetProvider(Func<ICommandManager> commandManagerProvider)
		{
			_getCommandManager = commandManagerProvider;
		}

		public static ICommandManager Current
		{
			get
			{
				return _getCommandManager();
			}
		}

		#region transactions

		public static void BeginTransaction()
		{
			Current.BeginTransaction();
		}

		public static void CommitTransaction()
		{
			Current.CommitTransaction();
		}

		public static void RollbackTransaction()
		{
			// Rolls back with a null exception handler.
			Current.RollbackTransaction(null);
		}

		public static void RollbackTransaction(Action<UndoExceptionHandler> onException)
		{
			Current.RollbackTransaction(onException);
		}

		#endregion transactions

		#region execution

		#region ICommand

		public static void ExecuteCommand(ICommand command)
		{
			Current.ExecuteCommand(command);
		}

		#endregion ICommand

		/// <summary>
		/// The Action overloads wrap their delegates in a DynamicCommand, and the Func&lt;bool&gt;
		/// overload uses a ConditionalCommand.
		/// </summary>
		public static void Execute(Action doAction)
		{
			Current.ExecuteCommand(new DynamicCommand(doAction));
		}

		public static void Execute(Action doAction, Action undoAction)
		{
			Current.ExecuteCommand(new DynamicCommand(doAction, undoAction));
		}

		public static void Execute(Func<bool> doAction, Action undoAction)
		{
			Current.ExecuteCommand(new ConditionalCommand(doAction, undoAction));
		}

		public static void Execute(Action doAction, Action undoAction, bool canRedo)
		{
			Current.ExecuteCommand(new DynamicCommand(doAction, undoAction, canRedo));
		}

		#endregion execution

		#region undo

		public static bool CanUndo
		{
			get { return Current.CanUndo; }
		}

		public static bool CanRedo
		{
			get { return Current.CanRedo; }
		}

		public static void Undo()
		{
			Current.Undo();
		}

		public static void Redo()
		{
			Current.Redo();
		}

		#endregion undo

		public static int MaxNestingLevel
		{
			get { return Current.MaxNestingLevel; }
		}

		public static int CurrentNestingLevel
		{
			get { return Current.CurrentNestingLevel; }
		}
	}

}
