/*
 * A nesting level that is never in a transaction: InTransaction is false, and committing or
 * rolling back throws TransactionAbsentException.
 */
namespace SolmeTix.Commands {
    using System;
using SolmeTix.Commands;


    class UndoNestingLevel : NestingLevelWithUndoRedoStack {
        public override ICommand CommitTransaction() {
            throw new TransactionAbsentException();
        }

        public override void RollbackTransaction(Action<UndoExceptionHandler> onException) {
            throw new TransactionAbsentException();
        }

        public override bool InTransaction {
            get {
                return false;
            }
        }
    }
}
