/*
 * Two command stacks, one for undo and one for redo. Each has push, peek and pop, an emptiness
 * flag, and an enumerable view of its contents.
 */
using System.Collections.Generic;

namespace SolmeTix.Commands
{
    public interface IUndoRedoStack
    {
        void PushUndo(ICommand command);
        ICommand PeekUndo();
        ICommand PopUndo();

        void PushRedo(ICommand command);
        ICommand PeekRedo();
        ICommand PopRedo();

        bool UndoIsEmpty { get; }
        bool RedoIsEmpty { get; }

        IEnumerable<ICommand> UndoStack { get; }
        IEnumerable<ICommand> RedoStack { get; }
    }
}
