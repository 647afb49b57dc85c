/*
 * Keeps undo and redo commands in two lists created on first use, with the end of each list as its
 * top. The limit bounds the total of both lists only when pushing undo, by dropping the oldest
 * undo entry.
 */
using System;
using System.Collections.Generic;

namespace SolmeTix.Commands
{
    public class LimitedUndoRedoStack
        : IUndoRedoStack
    {
        private int _limit;
        private List<ICommand> _undoStack;
        private List<ICommand> _redoStack;

        public LimitedUndoRedoStack(int limit)
        {
            _limit = limit;
        }

        private List<ICommand> UndoStack {
            get {
                if (_undoStack == null)
                    _undoStack = new List<ICommand>();
                return _undoStack;
            }
        }
        private List<ICommand> RedoStack {
            get {
                if (_redoStack == null)
                    _redoStack = new List<ICommand>();
                return _redoStack;
            }
        }

        #region Представление множества команд в виде стеков
        /// <summary>
        /// The interface views enumerate top first and yield nothing without creating a list that
        /// was never used.
        /// </summary>
        IEnumerable<ICommand> IUndoRedoStack.UndoStack {
            get {
                if (_undoStack != null)
                    for (int i = _undoStack.Count - 1; i > -1; i--)
                        yield return _undoStack[i];
            }
        }
        IEnumerable<ICommand> IUndoRedoStack.RedoStack {
            get {
                if (_redoStack != null)
                    for (int i = _redoStack.Count - 1; i > -1; i--)
                        yield return _redoStack[i];
            }
        }
        #endregion

        #region Реализация IUndoRedoStack
        public int Count {
            get { return (_undoStack == null ? 0 : _undoStack.Count) + (_redoStack == null ? 0 : _redoStack.Count); }
        }

        public void PushUndo(ICommand command) {
            // Example with limit 3, two undo commands and one redo command: Count is 3, so the
            // oldest undo entry at index 0 is dropped before adding. With an empty undo list,
            // nothing is dropped.
            if (Count == _limit && !UndoIsEmpty)
                UndoStack.RemoveAt(0);

            UndoStack.Add(command);
        }
        public ICommand PeekUndo() {
            // Going through UndoStack creates the list, so on an empty stack the index is -1 and
            // the list indexer throws ArgumentOutOfRangeException; the same holds for the other
            // peek and pop methods.
            int i = UndoStack.Count - 1;
            return _undoStack[i];
        }
        public ICommand PopUndo() {
            int i = UndoStack.Count - 1;
            ICommand result = _undoStack[i];
            _undoStack.RemoveAt(i);

            return result;
        }

        /// <summary>
        /// Redo pushes are not checked against the limit.
        /// </summary>
        public void PushRedo(ICommand command) {
            RedoStack.Add(command);
        }
        public ICommand PeekRedo() {
            int i = RedoStack.Count - 1;
            return _redoStack[i];
        }
        public ICommand PopRedo() {
            int i = RedoStack.Count - 1;
            ICommand result = _redoStack[i];
            _redoStack.RemoveAt(i);

            return result;
        }

        public bool UndoIsEmpty {
            get { return _undoStack == null || _undoStack.Count == 0; }
        }
        public bool RedoIsEmpty {
            get { return _redoStack == null || _redoStack.Count == 0; }
        }
        #endregion
    }
}
