/*
 * Runs commands with undo and redo, plus nestable transactions whose depth is exposed by
 * CurrentNestingLevel and MaxNestingLevel. RollbackTransaction takes a callback that receives an
 * UndoExceptionHandler.
 */
using System;

namespace SolmeTix.Commands
{
    public interface ICommandManager : IDisposable
    {
        void BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction(Action<UndoExceptionHandler> onException);
        void ExecuteCommand(ICommand command);
        void Undo();
        void Redo();

        bool CanUndo { get; }
        bool CanRedo { get; }
        int MaxNestingLevel { get; }
        int CurrentNestingLevel { get; }
        bool InTransaction { get; }
    }
}
