using System;

namespace SolmeTix.Commands
{
	/// <summary>
	/// A null-object ICommandManager. Commands run at once and nothing is recorded, so CanUndo and
	/// CanRedo are always false.
	/// </summary>
	public class DisabledCommandManager: ICommandManager
	{
		#region Singleton Implementation
		/// <summary>
		/// The singleton instance.
		/// </summary>
		public readonly static ICommandManager Instance = new DisabledCommandManager();

		private DisabledCommandManager()
		{
		}
		#endregion

		#region Command execution
		#region ICommandManager Members
		/// <summary>
		/// Does nothing; transactions are not supported.
		/// </summary>
		public void BeginTransaction()
		{
		}
		/// <summary>
		/// Executes the command immediately without keeping it for undo.
		/// </summary>
		/// <param name="command">The command.</param>
		public void ExecuteCommand(ICommand command)
		{
			command.Do();
		}
		/// <summary>
		/// Does nothing; transactions are not supported.
		/// </summary>
		public void CommitTransaction()
		{
		}
		/// <summary>
		/// Does nothing; transactions are not supported.
		/// </summary>
		public void RollbackTransaction(Action<UndoExceptionHandler> onException)
		{
		}
		#endregion
		#endregion

		#region Undo/Redo
		#region ICommandManager Members
		/// <summary>
		/// Does nothing; undo is not supported.
		/// </summary>
		public void Undo()
		{
		}
		/// <summary>
		/// Does nothing; redo is not supported.
		/// </summary>
		public void Redo()
		{
		}
		/// <summary>
		/// Specifies whether the command manager can execute an undo command.
		/// </summary>
		public bool CanUndo
		{
			get { return false; }
		}
		/// <summary>
		/// Specifies whether the command manager can execute a redo command.
		/// </summary>
		public bool CanRedo
		{
			get { return false; }
		}
		#endregion
		#endregion

		#region Properties
		#region ICommandManager Members
		/// <summary>
		/// Gets the max nesting level of commands.
		/// </summary>
		public int MaxNestingLevel
		{
			// Reports a max nesting level of 1 and a current level of 0, since this manager never
			// opens a level.
			get { return 1; }
		}
		/// <summary>
		/// Gets the current nesting level.
		/// </summary>
		public int CurrentNestingLevel
		{
			get { return 0; }
		}
		/// <summary>
		/// Is command manager in transaction.
		/// </summary>
		public bool InTransaction
		{
			get { return false; }
		}
		#endregion
		#endregion

		#region IDisposable Members
		public void Dispose()
		{
		}
		#endregion
	}
}
